/*
 * The power side of the panel lookup: the electrical equipment that feeds power circuits is the
 * equipment whose family is a panelboard.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ElectricalSystemCommands
{
    internal partial class ElectricalSystemFactory
    {
        public IEnumerable<FamilyInstance> GetPowerPanels(Document document)
        {
            PartType[] partTypes = new[] { PartType.PanelBoard };
            return this.GetFamilyInstancesByPartType(document, partTypes);
        }
    }
}
