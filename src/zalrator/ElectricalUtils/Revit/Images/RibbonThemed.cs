/*
 * Formats themed icon resource paths from a pooled template, passing the class string, the
 * lowercased icon name, a pixel size and one of two pooled variant strings selected by lite. The
 * constants are icon names intended for the name argument.
 */
using Resources;

namespace zalrator.ElectricalUtils.Revit.Images
{
    public static class RibbonThemed
    {
        static string ResourceClass()
        {
            return StringPool.GetString38();
        }
        static string ResourceString()
        {
            return StringPool.GetString54();
        }

        /// <summary>
        /// Size defaults to 32 and lite to true. For example, GetThemedIcon(PowerCreateIcon, 16)
        /// passes "system_electrical_circuit_power_create", 16 and the lite string as arguments 1
        /// to 3. With no name given, the caller's member name is used.
        /// </summary>
        internal static string GetThemedIcon([System.Runtime.CompilerServices.CallerMemberName] string name = null, int size = 32, bool lite = true)
        { return string.Format(ResourceString(), ResourceClass(), name.ToLower(), size, lite ? StringPool.GetString56() : StringPool.GetString55()); }

        internal const string PowerCreateIcon = "system_electrical_circuit_power_create";
        internal const string CommunicationCreateIcon = "system_electrical_circuit_communication_create";
        internal const string ControlCreateIcon = "system_electrical_circuit_control_create";
        internal const string DataCreateIcon = "system_electrical_circuit_data_create";
        internal const string FireAlarmCreateIcon = "system_electrical_circuit_fire_alarm_create";
        internal const string NurseCallCreateIcon = "system_electrical_circuit_nurse_call_create";
        internal const string SecurityCreateIcon = "system_electrical_circuit_security_create";
        internal const string TelephoneCreateIcon = "system_electrical_circuit_telephone_create";
        internal const string SwitchCreateIcon = "system_switch_create";
        internal const string RemoveDeviceIcon = "device_or_element_remove";
        internal const string CircuitEditIcon = "circuit_edit";
    }
}
