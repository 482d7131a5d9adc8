// Stand-in for the outside editors library's MaskedTextBox: a plain text box.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class MaskedTextBox : TextBox
    {
    }
}
