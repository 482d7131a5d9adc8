using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace TALDEZA.TaldeTro
{
    static class ValidationEx
    {
        /// <summary>
        /// Recurses through the logical tree; an object with no children is valid unless it has its
        /// own error.
        /// </summary>
        public static bool IsValid(DependencyObject obj)
        {
            // The dependency object is valid if it has no errors and all
            // of its children (that are dependency objects) are error-free.
            return !Validation.GetHasError(obj) &&
            LogicalTreeHelper.GetChildren(obj)
            .OfType<DependencyObject>()
            .All(child => IsValid(child));
        }
    }
}
