/*
 * The automation ids of Revit's own ribbon items and circuit dialog that RevitAutomation and
 * CommandAutomation look for: the power and switch buttons with their menu entries, and the
 * dialog's poles, voltage and add controls. Also the poles used when only a voltage is
 * known, and the indent that ShowChilds adds for each level.
 */
namespace zalrator.ElectricalUtils.Automation
{
    public static class Values
    {
        public const string ID_Button_Power = "ID_CREATE_POWER_CIRCUIT";
        public const string ID_Button_Power_Menu = "ID_CREATE_POWER_CIRCUIT_MENU";
        public const string ID_Button_Power_Last = "ID_CREATE_POWER_CIRCUIT_LAST";
        public const string ID_Button_Switch = "ID_CREATE_SWITCH_SYSTEM";
        public const string ID_Button_Switch_Menu = "ID_CREATE_SWITCH_SYSTEM_MENU";
        public const string ID_Button_Switch_Pull_Down = "ID_CREATE_SWITCH_SYSTEM_PULLDOWN";
        public const string ID_Button_Switch_Select = "ID_SWITCH_SYSTEM_SELECT_SWITCH";
        public const string ID_Button_Switch_Select_Menu = "ID_SWITCH_SYSTEM_SELECT_SWITCH_MENU";
        public const string ID_Button_Switch_Disconnect = "ID_SWITCH_SYSTEM_DISCONNECT";
        public const string ID_Button_Switch_Disconnect_Menu = "ID_SWITCH_SYSTEM_DISCONNECT_MENU";

        public const string Electrical_ComboBox_Poles = "ElectricalCircuitPoles";
        public const string Electrical_ComboBox_Voltage = "ElectricalCircuitVoltage";
        public const string Electrical_Button_Add = "ElectricalCircuitAdd";

        public const string Electrical_Number_Poles_3 = "3";
        public const string Step = "  ";
    }
}
