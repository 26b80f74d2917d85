/*
 * Shared validation rule for the serial number field, with a fixed English label.
 */
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.Utilities.SystemMaintenance.SetSerialNumber
{
    public static class SetSerialNumberValidation
    {
        public static StringValidation SerialNumber = new StringValidation("Serial Number", false, 6, 20, true);
    }
}
