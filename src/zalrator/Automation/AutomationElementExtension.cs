/*
 * Extension methods over System.Windows.Automation for finding, describing and driving UI
 * elements. GetAllChilds and FindChilds list descendants or direct children, FindFirstAutomationId
 * looks an element up by automation id, AsString gives a one-line description, Invoke presses,
 * toggles, selects or expands an element or picks a combo box item by name, and GetValue reads
 * an element's value or selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Automation;

namespace zalrator.Automation
{
    public static class AutomationElementExtension
    {
        /// <summary>
        /// All descendants of the element, in tree order.
        /// </summary>
        public static List<AutomationElement> GetAllChilds(this AutomationElement element)
        {
            return element.FindAll(TreeScope.Descendants, Condition.TrueCondition)
                .Cast<AutomationElement>()
                .ToList();
        }

        /// <summary>
        /// The descendants that support TPattern, read from the pattern type's static Pattern field.
        /// </summary>
        public static List<AutomationElement> GetAllChilds<TPattern>(this AutomationElement element) where TPattern : BasePattern
        {
            var pattern = GetPattern(typeof(TPattern));
            return element.GetAllChilds()
                .Where(child => child.GetSupportedPatterns().Contains(pattern))
                .ToList();
        }

        /// <summary>
        /// The direct children of the element.
        /// </summary>
        public static List<AutomationElement> FindChilds(this AutomationElement element)
        {
            return element.FindAll(TreeScope.Children, Condition.TrueCondition)
                .Cast<AutomationElement>()
                .ToList();
        }

        /// <summary>
        /// The first descendant with the automation id, or null.
        /// </summary>
        public static AutomationElement FindFirstAutomationId(this AutomationElement element, string automationId)
        {
            var condition = new PropertyCondition(AutomationElement.AutomationIdProperty, automationId);
            return element.FindFirst(TreeScope.Descendants, condition);
        }

        /// <summary>
        /// The first element of the list with the automation id, or null.
        /// </summary>
        public static AutomationElement FindFirstAutomationId(this IEnumerable<AutomationElement> elements, string automationId)
        {
            return elements.FirstOrDefault(element => element.GetAutomationId() == automationId);
        }

        public static string GetAutomationId(this AutomationElement element)
        {
            return element.Current.AutomationId;
        }

        public static bool IsEnabled(this AutomationElement element)
        {
            return element.Current.IsEnabled;
        }

        /// <summary>
        /// Control type, automation id, name and class name on one line; withPatterns appends the
        /// names of the supported patterns.
        /// </summary>
        public static string AsString(this AutomationElement element, bool withPatterns = false)
        {
            var current = element.Current;
            var controlType = current.ControlType?.ProgrammaticName ?? string.Empty;
            var text = string.Format("{0} [{1}] \"{2}\" ({3})", controlType, current.AutomationId, current.Name, current.ClassName);
            if (withPatterns)
            {
                var patterns = element.GetSupportedPatterns().Select(pattern => pattern.ProgrammaticName);
                text += " {" + string.Join(", ", patterns) + "}";
            }
            return text;
        }

        /// <summary>
        /// Uses the first pattern the element supports, in this order: InvokePattern,
        /// TogglePattern, SelectionItemPattern, ExpandCollapsePattern. False when it supports none of
        /// them.
        /// </summary>
        public static bool Invoke(this AutomationElement element)
        {
            object pattern;
            if (element.TryGetCurrentPattern(InvokePattern.Pattern, out pattern))
            {
                ((InvokePattern)pattern).Invoke();
                return true;
            }
            if (element.TryGetCurrentPattern(TogglePattern.Pattern, out pattern))
            {
                ((TogglePattern)pattern).Toggle();
                return true;
            }
            if (element.TryGetCurrentPattern(SelectionItemPattern.Pattern, out pattern))
            {
                ((SelectionItemPattern)pattern).Select();
                return true;
            }
            if (element.TryGetCurrentPattern(ExpandCollapsePattern.Pattern, out pattern))
            {
                ((ExpandCollapsePattern)pattern).Expand();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the list item named itemName in a combo box. The combo box is expanded first
        /// when it is collapsed, and collapsed again afterwards. False when no selectable item has
        /// that name.
        /// </summary>
        public static bool Invoke(this AutomationElement element, string itemName)
        {
            object pattern;
            ExpandCollapsePattern expandCollapse = null;
            if (element.TryGetCurrentPattern(ExpandCollapsePattern.Pattern, out pattern))
            {
                expandCollapse = (ExpandCollapsePattern)pattern;
                if (expandCollapse.Current.ExpandCollapseState == ExpandCollapseState.Collapsed)
                    expandCollapse.Expand();
                else
                    expandCollapse = null;
            }

            try
            {
                var condition = new AndCondition(
                    new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.ListItem),
                    new PropertyCondition(AutomationElement.NameProperty, itemName));
                var item = element.FindFirst(TreeScope.Descendants, condition);
                if (item == null) return false;
                if (!item.TryGetCurrentPattern(SelectionItemPattern.Pattern, out pattern)) return false;

                ((SelectionItemPattern)pattern).Select();
                return true;
            }
            finally
            {
                if (expandCollapse != null && expandCollapse.Current.ExpandCollapseState == ExpandCollapseState.Expanded)
                    expandCollapse.Collapse();
            }
        }

        /// <summary>
        /// The ValuePattern value when supported, otherwise the name of the first selected item
        /// through SelectionPattern, otherwise null.
        /// </summary>
        public static string GetValue(this AutomationElement element)
        {
            object pattern;
            if (element.TryGetCurrentPattern(ValuePattern.Pattern, out pattern))
                return ((ValuePattern)pattern).Current.Value;

            if (element.TryGetCurrentPattern(SelectionPattern.Pattern, out pattern))
            {
                var selection = ((SelectionPattern)pattern).Current.GetSelection();
                if (selection.Length > 0)
                    return selection[0].Current.Name;
            }
            return null;
        }

        private static AutomationPattern GetPattern(Type patternType)
        {
            return (AutomationPattern)patternType.GetField("Pattern", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }
    }
}
