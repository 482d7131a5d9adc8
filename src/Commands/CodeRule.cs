/*
 * Rejects a non-empty code that another design command already uses, leaving out the commands open
 * in CommandEditDialog. An empty value passes. Any value entered while no dialog is open also
 * passes.
 */
using System.Windows.Controls;
using System.Linq;

namespace TALDEZA.TaldeTro.Commands
{
    public class CodeRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value as string))
            {
                return new ValidationResult(true, null);
            }
            else
            {
                // Currently Editing?
                if (CommandEditDialog.CurrentEdit != null)
                {
                    // Some other design command?
                    if (DesignSettings.Current.Commands.Except(CommandEditDialog.CurrentEdit.Commands).Any(c => c.Code == value as string))
                    {
                        // Except compares through Command.Equals, which matches on Guid. So a
                        // command under edit that keeps its own code is not counted as a clash.
                        return new ValidationResult(false, "PIN must be unique");
                    }
                }
                return new ValidationResult(true, null);
            }
        }
    }
}
