/*
 * Ties one Xamarin.Forms view, with an optional second and third view, to the conditions that
 * target it by name, and drives its visibility, enabled state and picker or list contents from
 * them. Init evaluates every action found in the conditions. RefreshConditions re-evaluates only
 * the action tied to one commander that has changed. RefreshCustomValues rebuilds the picker or
 * list options from Session.AppWithValues when a referenced element changes. The static
 * CheckCondition reads the commander's current value and can only clear a shared ref flag, so
 * callers start the flag at true and AND a whole group of conditions through it. Errors are logged
 * through Logger and never rethrown.
 */
using EltaNia.CustomRenderer;
using EltaNia.Helpers;
using EltaNia.Pages;
using EltaNia.Services;
using Newtonsoft.Json;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Condition = CalbeVo.Condition;

namespace EltaNia.Model
{
    public class ComponentObject : IRefreshView
    {
        /// <summary>
        /// Starts Conditions as an empty list so that Init and the refresh methods can enumerate it
        /// even when only this constructor runs.
        /// </summary>
        public ComponentObject()
        {
            Conditions = new List<Condition>();
        }
        public ComponentObject(string name, View component, List<Condition> conditions, View secondComponent = null, View thirdComponent = null) : this()
        {
            Name = name;
            Component = component;
            // Keeps only the conditions that have a commanded object named like this component.
            // SelectMany yields one pair per matching object, so a condition that names this
            // component twice appears twice in the list. A null conditions argument throws here.
            Conditions = conditions.SelectMany(cond => cond.CommandedObjects, (cond, obj) => new { cond, obj }).Where(a => a.obj.Object.Equals(name)).Select(a => a.cond).ToList();
            SecondComponent = secondComponent;
            ThirdComponent = thirdComponent;
        }
        /// <summary>
        /// Matched by exact, case-sensitive Equals against each commanded object's Object string.
        /// </summary>
        public string Name { get; set; }
        public View Component { get; set; }
        public List<Condition> Conditions { get; set; }
        /// <summary>
        /// Shown in place of Component when RefreshCustomValues finds no options for it.
        /// </summary>
        public View SecondComponent { get; set; }
        /// <summary>
        /// When this is a Picker, RefreshConditions shows Component only if the picker has items,
        /// and RefreshCustomValues fills it when Component is not itself a Picker.
        /// </summary>
        public View ThirdComponent { get; set; }

        public void Init()
        {
            try
            {
                // Collects every non-Undefined action from the stored conditions. After Distinct,
                // each action is evaluated once.
                List<ActionType> listAction = new List<ActionType>();
                foreach (var condition in Conditions)
                {
                    foreach (var obj in condition.CommandedObjects)
                    {
                        var action = obj.Action;
                        if (!action.Equals(ActionType.Undefined))
                        {
                            listAction.Add(obj.Action);
                        }
                    }
                }
                listAction = listAction.Distinct().ToList();

                foreach (var action in listAction)
                {
                    // Gathers the AND group for this action: every condition whose commanded
                    // object targets this component with the same action. Duplicate entries are
                    // harmless, because re-checking one condition can only keep the flag false.
                    List<Condition> AndConditions = Conditions.SelectMany(condition => condition.CommandedObjects, (condition, obj) => new { condition, obj }).Where(a => a.obj.Object.Equals(Name) && a.obj.Action.Equals(action)).Select(a => a.condition).ToList();

                    // Starts true, so an action with no failing rule counts as respected.
                    bool conditionRespected = true;

                    foreach (var condition in AndConditions)
                    {
                        CheckCondition(condition, Name, ref conditionRespected);
                    }

                    // For Show, a respected group makes the view visible. For ReadOnly, a
                    // respected group enables it. Other actions change nothing. Unlike
                    // RefreshConditions, hiding here leaves the component's value in place.
                    switch (action)
                    {
                        case ActionType.Show:
                            if (conditionRespected)
                            {
                                Component.IsVisible = true;
                            }
                            else
                            {
                                Component.IsVisible = false;
                            }
                            break;
                        case ActionType.ReadOnly:
                            if (conditionRespected)
                            {
                                Component.IsEnabled = true;
                            }
                            else
                            {
                                Component.IsEnabled = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Falls back to the Username of a fresh UserClient when no user is in the session.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ComponentObject", "Init", String.Empty, e.ToString(), String.Empty, (Session.User == null ? new UserClient() : Session.User).Username, Session.DeviceInfo, String.Empty));
            }
        }

        public void RefreshConditions(string name)
        {
            try
            {
                // Takes the first action that the changed commander name imposes on this
                // component, so only that one action is re-evaluated. If no pair matches, action
                // is the default value of ActionType.
                var action = Conditions.SelectMany(condition => condition.CommandedObjects, (condition, obj) => new { condition, obj }).Where(a => a.condition.Commander.Equals(name) && a.obj.Object.Equals(Name)).Select(a => a.obj.Action).FirstOrDefault();

                // The group covers every commander that sets this action on this component, not
                // only name, so the other commanders still gate the result.
                List<Condition> AndConditions = Conditions.SelectMany(condition => condition.CommandedObjects, (condition, obj) => new { condition, obj }).Where(a => a.obj.Object.Equals(Name) && a.obj.Action.Equals(action)).Select(a => a.condition).ToList();

                bool conditionRespected = true;

                foreach (var condition in AndConditions)
                {
                    CheckCondition(condition, Name, ref conditionRespected);
                }

                switch (action)
                {
                    case ActionType.Show:
                        if (conditionRespected)
                        {
                            // Shows the view only when ThirdComponent is not a Picker, or is a
                            // Picker with at least one item. An empty picker keeps the view hidden
                            // even when every condition holds. The break leaves the switch before
                            // the hide step.
                            if (!(ThirdComponent is Picker picker) || (picker.ItemsSource != null && picker.ItemsSource.Count > 0))
                            {
                                Component.IsVisible = true;
                                break;
                            }
                        }
                        // Reached when the conditions fail or the picker is empty. Clearing the
                        // value stops a hidden field from keeping a stale entry.
                        Component.IsVisible = false;
                        ClearComponentValue();
                        break;
                    case ActionType.ReadOnly:
                        if (conditionRespected)
                        {
                            Component.IsEnabled = true;
                        }
                        else
                        {
                            Component.IsEnabled = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ComponentObject", "RefreshConditions", String.Empty, e.ToString(), String.Empty, (Session.User == null ? new UserClient() : Session.User).Username, Session.DeviceInfo, String.Empty));
            }
        }

        /// <summary>
        /// Resets the value according to the control type. The first matching type wins, and types
        /// that are not listed are left unchanged. A slider goes back to its Minimum, and a
        /// NullableDatePicker to no date.
        /// </summary>
        void ClearComponentValue()
        {
            try
            {
                if (Component is Entry entry)
                {
                    entry.Text = string.Empty;
                }
                else if (Component is Editor editor)
                {
                    editor.Text = string.Empty;
                }
                else if (Component is NullableDatePicker datePicker)
                {
                    datePicker.NullableDate = null;
                }
                else if (Component is Picker picker)
                {
                    picker.SelectedItem = null;
                }
                else if (Component is Switch switchControl)
                {
                    switchControl.IsToggled = false;
                }
                else if (Component is Slider slider)
                {
                    slider.Value = slider.Minimum;
                }
                else if (Component is ListView listview)
                {
                    listview.SelectedItem = null;
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ComponentObject", "ClearComponentValue", String.Empty, e.ToString(), String.Empty, (Session.User == null ? new UserClient() : Session.User).Username, Session.DeviceInfo, String.Empty));
            }
        }

        /// <summary>
        /// Called with the key and new value of a changed element. Every custom-value entry that
        /// references that key and belongs to this component refills this component's picker or
        /// list.
        /// </summary>
        public void RefreshCustomValues(string name, object value)
        {
            try
            {
                // A null or empty key matches nothing and returns at once.
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }
                // A null ReferencedKey is compared as an empty string, so it never matches the
                // non-empty name that reaches this point.
                if (Session.AppWithValues.ListCustomValues.Any(x => (x.ReferencedKey ?? string.Empty).Equals(name)))
                {
                    foreach (var listValues in Session.AppWithValues.ListCustomValues.Where(x => (x.ReferencedKey ?? string.Empty).Equals(name)).ToList())
                    {
                        if (listValues.ElementKey.Equals(Name))
                        {

                            if (Component is Picker || ThirdComponent is Picker)
                            {
                                // The default is an empty instance. If SelectedItem is not a
                                // DictionaryAppCustomValues, the as cast yields null, which is
                                // replaced with an empty instance further down.
                                var oldValue = new DictionaryAppCustomValues();
                                var picker = Component is Picker ? Component as Picker : ThirdComponent is Picker ? ThirdComponent as Picker : null;  ////// AL MOMENTO LA PRIMA COMPONENTE AGGIORNATBILE DEVE ESSERE IL PICKER!!!!! SE HO UN ALTRO ASSET CHE CONSIDERA, PRIMA DEVE ESSERE UN PICKER
                                if (picker != null)
                                {
                                    if (picker.SelectedItem != null)
                                    {
                                        oldValue = picker.SelectedItem as DictionaryAppCustomValues;
                                    }
                                    // A null or empty value becomes an empty
                                    // DictionaryAppCustomValues. It then goes through the
                                    // dictionary branch and filters only if its Key is non-empty.
                                    if (string.IsNullOrEmpty((value ?? string.Empty).ToString()))
                                    {
                                        value = new DictionaryAppCustomValues();
                                    }
                                    List<DictionaryAppCustomValues> result = new List<DictionaryAppCustomValues>();
                                    // Value may be a picked dictionary entry matched by Key, a
                                    // checklist matched by each row Id as a string, or any other
                                    // non-empty value compared with ReferencedKey through Equals.
                                    // In the last case a non-string value such as the integer 5
                                    // does not equal the string "5".
                                    if (value is DictionaryAppCustomValues picked)
                                    {
                                        if (!string.IsNullOrEmpty((picked.Key ?? string.Empty).ToString()))
                                        {
                                            // The static object.Equals compares the two keys and
                                            // tolerates nulls on either side.
                                            result = listValues.DictionaryValues.Where(x => Equals(x.ReferencedKey, picked.Key)).ToList();
                                        }
                                    }
                                    else if (value is List<CheckListObjectUI> list)
                                    {
                                        List<string> listId = list.Select(x => x.Id.ToString()).ToList();
                                        result = listValues.DictionaryValues.Where(x => listId.Contains(x.ReferencedKey)).ToList();
                                    }
                                    else if (!string.IsNullOrEmpty((value ?? string.Empty).ToString()))
                                    {
                                        result = listValues.DictionaryValues.Where(x => value.Equals(x.ReferencedKey)).ToList();
                                    }
                                    // With no matching options, the component is hidden,
                                    // SecondComponent is shown in its place, and the picker is
                                    // emptied and deselected.
                                    if (result.Count == 0)
                                    {
                                        Component.IsVisible = false;
                                        if (SecondComponent != null)
                                        {
                                            SecondComponent.IsVisible = true;
                                        }
                                        picker.ItemsSource = null;
                                        picker.SelectedItem = null;
                                    }
                                    else
                                    {
                                        Component.IsVisible = true;
                                        picker.ItemsSource = result;
                                        if (SecondComponent != null)
                                        {
                                            SecondComponent.IsVisible = false;
                                        }
                                        if (oldValue == null)
                                        {
                                            oldValue = new DictionaryAppCustomValues();
                                        }
                                        // Keeps the previous selection if its Key is still
                                        // offered. For example, an old Key "A" with new keys
                                        // "A","B" reselects A, while new keys "B","C" clear the
                                        // selection.
                                        if (result.Any(x => x.Key.Equals(oldValue.Key)))
                                        {
                                            picker.SelectedItem = result.Where(x => x.Key.Equals(oldValue.Key)).First();
                                        }
                                        else
                                        {
                                            picker.SelectedItem = null;
                                        }
                                    }
                                }
                            }
                            else if (Component is ListView)
                            {
                                // A null value becomes an empty list. That list fails the Count
                                // check below, and because its ToString is non-empty it goes to
                                // the single-value branch. No ReferencedKey equals a list, so the
                                // view ends up hidden.
                                if (value == null)
                                {
                                    value = new List<CheckListObjectUI>();
                                }
                                // Records which rows are checked before ItemsSource is replaced,
                                // so the checks can be restored. If ItemsSource is not a
                                // List<CheckListObjectUI>, the cast yields null and the call
                                // throws into the catch.
                                var listChecked = ((Component as ListView).ItemsSource as List<CheckListObjectUI>).Where(x => x.Checkbox).ToList();
                                // A single picked dictionary entry becomes a one-row checklist.
                                // Its Key is parsed as a long, and an unparsable key gives Id 0.
                                if (value is DictionaryAppCustomValues)
                                {
                                    List<CheckListObjectUI> pickedRows = new List<CheckListObjectUI>();
                                    long.TryParse((((value as DictionaryAppCustomValues).Key) ?? string.Empty).ToString(), out long pickedId);
                                    pickedRows.Add(new CheckListObjectUI(pickedId, (value as DictionaryAppCustomValues).Value, true));
                                    value = pickedRows;
                                }
                                if (!string.IsNullOrEmpty((value ?? string.Empty).ToString()) && value is List<CheckListObjectUI> && (value as List<CheckListObjectUI>).Count > 0)
                                {
                                    // Keeps the options whose ReferencedKey equals the string form
                                    // of any selected row Id, and builds them unchecked.
                                    // Convert.ToInt32 throws on a non-numeric Key, and that
                                    // exception is logged by the catch.
                                    var items = listValues.DictionaryValues.Where(el => (value as List<CheckListObjectUI>).Any(x => x.Id.ToString().Equals(el.ReferencedKey))).Select(x => new CheckListObjectUI(Convert.ToInt32(x.Key), x.Value, false)).ToList();
                                    items.ForEach(x =>
                                    {
                                        // Rows whose Id was checked before the refresh are checked
                                        // again.
                                        if (listChecked.Any(y => y.Id.Equals(x.Id)))
                                        {
                                            x.Checkbox = true;
                                        }
                                    });
                                    // With no options the list hides and SecondComponent shows.
                                    // Otherwise the list's height is the row count times RowHeight
                                    // plus 5; for example, 3 rows of height 40 give 125.
                                    if (items.Count == 0)
                                    {
                                        (Component as ListView).IsVisible = false;
                                        if (SecondComponent != null)
                                        {
                                            SecondComponent.IsVisible = true;
                                        }
                                    }
                                    else
                                    {
                                        (Component as ListView).IsVisible = true;
                                        (Component as ListView).ItemsSource = items;
                                        (Component as ListView).HeightRequest = items.Count * (Component as ListView).RowHeight + 5;
                                        if (SecondComponent != null)
                                        {
                                            SecondComponent.IsVisible = false;
                                        }
                                    }
                                }
                                else if (!string.IsNullOrEmpty((value ?? string.Empty).ToString()))
                                {
                                    // Handles a single non-list value by comparing it directly
                                    // with each ReferencedKey, then uses the same check-restoring
                                    // and sizing as above.
                                    var items = listValues.DictionaryValues.Where(x => value.Equals(x.ReferencedKey)).Select(x => new CheckListObjectUI(Convert.ToInt32(x.Key), x.Value, false)).ToList();
                                    items.ForEach(x =>
                                    {
                                        if (listChecked.Any(y => y.Id.Equals(x.Id)))
                                        {
                                            x.Checkbox = true;
                                        }
                                    });
                                    // Same outcome as the list branch: hide and show
                                    // SecondComponent when empty, or fill and size the list.
                                    if (items.Count == 0)
                                    {
                                        (Component as ListView).IsVisible = false;
                                        if (SecondComponent != null)
                                        {
                                            SecondComponent.IsVisible = true;
                                        }
                                    }
                                    else
                                    {
                                        (Component as ListView).IsVisible = true;
                                        (Component as ListView).ItemsSource = items;
                                        (Component as ListView).HeightRequest = items.Count * (Component as ListView).RowHeight + 5;
                                        if (SecondComponent != null)
                                        {
                                            SecondComponent.IsVisible = false;
                                        }
                                    }
                                }
                                else
                                {
                                    (Component as ListView).IsVisible = false;
                                    (Component as ListView).ItemsSource = new List<CheckListObjectUI>();
                                    (Component as ListView).HeightRequest = 5;
                                    // An empty value leaves the list with no rows, hidden, and
                                    // only 5 units tall, with SecondComponent shown instead.
                                    if (SecondComponent != null)
                                    {
                                        SecondComponent.IsVisible = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ComponentObject", "RefreshCustomValues", String.Empty, e.ToString(), String.Empty, (Session.User == null ? new UserClient() : Session.User).Username, Session.DeviceInfo, String.Empty));
            }

        }

        /// <summary>
        /// Only ever sets conditionRespected to false, never back to true, so several calls combine
        /// as a logical AND over the rules that target name.
        /// </summary>
        public static void CheckCondition(Condition condition, string name, ref bool conditionRespected)
        {
            try
            {
                string valueCommander = string.Empty;
                // Picks the commander's value from one of three sources. The state-condition key
                // reads the current object's StateId. A known page component gives its value. Any
                // other name is treated as a 1-N section and gives its count.
                if (condition.Commander.Equals(Session.STATE_CONDITION))
                {
                    valueCommander = MainPage.currentObject.StateId ?? string.Empty;
                }
                else if (ObjectCreater.Instance.ExistComponentFromName(condition.Commander, Session.Pages.Objects))
                {
                    valueCommander = ObjectCreater.Instance.GetValueOfComponent(condition.Commander, Session.Pages.Objects);
                }
                else
                {
                    valueCommander = ObjectCreater.Instance.CountSection1N(condition.Commander, Session.Pages.Objects);
                    // A count of "0" becomes empty, so a Filled rule on a section with no rows
                    // fails.
                    if (valueCommander.Equals("0"))
                    {
                        valueCommander = string.Empty;
                    }
                }
                // Only commanded objects named name are evaluated. If one condition carries
                // several rules for the same object, all of them must pass.
                foreach (var obj in condition.CommandedObjects)
                {
                    if (obj.Object.Equals(name))
                    {
                        switch (obj.ConditionType)
                        {
                            case TypeRule.Undefined:

                                break;
                            case TypeRule.Filled:
                                if (string.IsNullOrEmpty(valueCommander))
                                {
                                    conditionRespected = false;
                                }
                                break;
                            case TypeRule.Equals:
                                // The comparison ignores case by lowering both sides. A null
                                // Condition throws, and the catch then marks the rule as failed.
                                if (!valueCommander.ToLower().Equals(obj.Condition.ToLower()))
                                {
                                    conditionRespected = false;
                                }
                                break;
                            case TypeRule.LessOrEqutal:
                                // TryParse uses the current culture and leaves 0 on failure. For
                                // example, an empty commander value against a LessOrEqual limit of
                                // "10" reads as 0 and passes.
                                double.TryParse(valueCommander, out double nub1);
                                double.TryParse(obj.Condition, out double nub2);
                                if (nub1 > nub2)
                                {
                                    conditionRespected = false;
                                }
                                break;
                            case TypeRule.HigherOrEqual:
                                double.TryParse(valueCommander, out double nub3);
                                double.TryParse(obj.Condition, out double nub4);
                                if (nub3 < nub4)
                                {
                                    conditionRespected = false;
                                }
                                break;
                            case TypeRule.Less:
                                double.TryParse(valueCommander, out double nub5);
                                double.TryParse(obj.Condition, out double nub6);
                                if (nub5 >= nub6)
                                {
                                    conditionRespected = false;
                                }
                                break;
                            case TypeRule.Higher:
                                double.TryParse(valueCommander, out double nub7);
                                double.TryParse(obj.Condition, out double nub8);
                                if (nub7 <= nub8)
                                {
                                    conditionRespected = false;
                                }
                                break;
                            case TypeRule.NotBetween:
                                // An empty interval skips this rule and moves on to the next
                                // commanded object.
                                if (string.IsNullOrEmpty(obj.Condition))
                                {
                                    continue;
                                }
                                // Condition holds a JSON array of integers whose first two
                                // elements are inclusive bounds. With [5,10], a value of 7 fails
                                // NotBetween, while 4 or 11 pass. Arrays with fewer than two
                                // elements are ignored.
                                List<int> interval = JsonConvert.DeserializeObject<List<int>>(obj.Condition);
                                if (interval.Count > 1)
                                {
                                    int min = interval[0];
                                    int max = interval[1];
                                    double.TryParse(valueCommander, out double value);
                                    if (value >= min && value <= max)
                                    {
                                        conditionRespected = false;
                                    }
                                }
                                break;
                            case TypeRule.Between:
                                if (!string.IsNullOrEmpty(obj.Condition))
                                {
                                    List<int> interval1 = JsonConvert.DeserializeObject<List<int>>(obj.Condition);
                                    if (interval1.Count > 1)
                                    {
                                        int min = interval1[0];
                                        int max = interval1[1];
                                        double.TryParse(valueCommander, out double value);
                                        // Fails when the value lies outside the inclusive bounds.
                                        // With [5,10], 10 passes and 12 fails. An unparsable value
                                        // reads as 0.
                                        if (value < min || value > max)
                                        {
                                            conditionRespected = false;
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as malformed interval JSON, counts as a failed condition
                // before it is logged.
                conditionRespected = false;
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ComponentObject", "CheckCondition", String.Empty, e.ToString(), String.Empty, (Session.User == null ? new UserClient() : Session.User).Username, Session.DeviceInfo, String.Empty));
            }
        }
    }
}
