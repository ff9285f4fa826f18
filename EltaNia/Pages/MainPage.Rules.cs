/*
 * Checks the page's field values in two passes, one driven by rules and one by patterns. CheckRule
 * walks a list of RuleChecker entries and sorts each entry's rules by operator. It reads the
 * control's current value through ReturnComponentValue and compares it with the rule's
 * ContentOperation as a calendar date, a time of day, a number or plain text, chosen by the kind
 * of control. CheckAllRegex gathers every field that has a Regex from the visible, non-cloneable
 * sections of Session.Pages, drops the fields that a hidden condition currently hides, and passes
 * the rest to CheckRegex. Both checks stop at the first failure, show one toast with that item's
 * message and return false.
 */
using Newtonsoft.Json;
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using CalbeVo;

namespace EltaNia.Pages
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Runs every rule of every checker and stops at the first failure. It then shows that
        /// rule's ValidationMessage as a toast and returns false. It returns true only when nothing
        /// failed, or when a rule with an unhandled operator is reached. isSection and sectionDef
        /// are not read here.
        /// </summary>
        public static bool CheckRule(List<RuleChecker> listRule, bool isSection = false, SectionUIDefinition sectionDef = null)
        {
            // Everything below runs inside one try. An exception from any rule, such as a null
            // ContentOperation whose ToString is called, ends the whole check with the generic
            // error toast instead of skipping only that rule.
            try
            {
                // Checkers are visited in list order and each one is finished before the next
                // starts, so a failing rule in an earlier checker hides every problem in later
                // ones.
                foreach (var ruleChecker in listRule)
                {
                    // Rules are sorted by the numeric value of OperatorCheck, so their enum order
                    // decides which message the user sees when several rules fail. The sorted list
                    // is written back to the checker, so its stored order changes too.
                    ruleChecker.ListRule = ruleChecker.ListRule.OrderBy(x => x.OperatorCheck).ToList();

                    // Rules now run in sorted order, not in the order they were defined. Rules
                    // with the same operator keep their original relative order, because OrderBy
                    // is a stable sort.
                    foreach (var rule in ruleChecker.ListRule)
                    {
                        // Each case only ever sets ok to false. A case that finds nothing wrong
                        // leaves it true and the rule passes.
                        bool ok = true;
                        // The switch picks the operator. Inside each comparison case, the kind of
                        // component (date, time or anything else) then decides how both sides are
                        // parsed.
                        switch (rule.OperatorCheck)
                        {
                            // IsRequired tests only for blank text. A Switch reports "True" or
                            // "False" and a DatePicker or Slider reports a value, so none of them
                            // can be blank and all of them always pass this rule.
                            case TypeRule.IsRequired:
                                // IsNullOrWhiteSpace counts a value made only of spaces as empty
                                // here. The numeric cases below test with IsNullOrEmpty instead.
                                if (string.IsNullOrWhiteSpace(ReturnComponentValue(ruleChecker.Component).ToString()))
                                {
                                    // An empty value fails only on a visible View. A hidden view
                                    // passes. A component that is not a View is always enforced.
                                    if ((ruleChecker.Component is View && ((View)ruleChecker.Component).IsVisible) || !(ruleChecker.Component is View))
                                    {
                                        // The failure is handled by the shared test after the
                                        // switch, so the message shown is this rule's own
                                        // ValidationMessage.
                                        ok = false;
                                    }
                                }
                                // break leaves only the switch, not the foreach, so the ok test
                                // below still runs for this rule.
                                break;
                            // Equals picks its comparison from the component: calendar date first,
                            // then time of day, then trimmed text.
                            case TypeRule.Equals:
                                {
                                    // A component counts as a date field if it is a DatePicker or
                                    // a BaseUIObject whose Object.Type is DatePicker. The same
                                    // test is repeated for every operator below, and the time test
                                    // likewise.
                                    if (ruleChecker.Component is DatePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.DatePicker))
                                    {
                                        // Dates are compared by .Date, so any time part is ignored
                                        // on both sides. If the value is empty or either side does
                                        // not parse, the rule fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime dt1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt1.Date.Equals(dt2.Date))
                                        {
                                        }
                                        else
                                        {
                                            // A DatePicker's value is printed and parsed back with
                                            // the current culture. For that control, a failure
                                            // therefore means ContentOperation did not parse or
                                            // names a different day.
                                            ok = false;
                                        }
                                    }
                                    else if (ruleChecker.Component is TimePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.TimePicker))
                                    {
                                        // Times are compared by TimeOfDay, so the date part is
                                        // ignored. For example, 01/01 10:30 equals 05/03 10:30.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime time1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime time2) && time1.TimeOfDay.Equals(time2.TimeOfDay))
                                        {
                                        }
                                        else
                                        {
                                            // A TimePicker yields a TimeSpan whose text, such as
                                            // 10:30:00, DateTime.TryParse reads as that time on
                                            // the current date, so only its TimeOfDay matters.
                                            ok = false;
                                        }
                                    }
                                    else if (!ReturnComponentValue(ruleChecker.Component).ToString().Trim().Equals(rule.ContentOperation))
                                    {
                                        // String.Equals(object) is true only for another string
                                        // with the same characters. The match is case-sensitive,
                                        // and a ContentOperation that is not a string, such as a
                                        // number, never matches. Only the component side is
                                        // trimmed, so the value " abc " passes against "abc" but
                                        // fails against " abc".
                                        ok = false;
                                    }
                                    // The break sits inside the braces that scope dt1, dt2, time1
                                    // and time2, which lets the following cases reuse those names.
                                    break;
                                }
                            // Major means strictly greater. The component value must exceed
                            // ContentOperation and may never equal it.
                            case TypeRule.Major:
                                {
                                    if (ruleChecker.Component is DatePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.DatePicker))
                                    {
                                        // dt2 is the component's date and dt1 the rule's. With a
                                        // rule date of 10/01, the value 11/01 passes and 10/01
                                        // fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime dt1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.Date > dt1.Date)
                                        {
                                        }
                                        else
                                        {
                                            // An unparsable rule date fails every value, because
                                            // the TryParse on ContentOperation short-circuits the
                                            // whole condition.
                                            ok = false;
                                        }
                                    }
                                    else if (ruleChecker.Component is TimePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.TimePicker))
                                    {
                                        // Strict on time of day. With a limit of 09:00, the value
                                        // 09:01 passes and 09:00 fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime time1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime time2) && time2.TimeOfDay > time1.TimeOfDay)
                                        {
                                        }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                    else
                                    {
                                        // The limit and the value are both parsed before it is
                                        // known whether the value is empty. The parse results are
                                        // used only when it is not empty.
                                        double limit = 0;
                                        double actual = 0;
                                        // double.TryParse uses the current culture, so the
                                        // device's number format decides whether "1,5" or "1.5"
                                        // reads as one and a half. The same applies to the
                                        // component text.
                                        var limitParsed = double.TryParse(rule.ContentOperation.ToString(), out limit);
                                        // A Slider yields a double that is printed and parsed back
                                        // with the same culture, so it round-trips. A Switch
                                        // yields "True" or "False", which does not parse as a
                                        // number.
                                        var actualParsed = double.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out actual);
                                        // An empty value skips the numeric comparison and passes.
                                        // Emptiness is left to IsRequired. Text that is not empty
                                        // but not a number fails. For example, with a limit of 5,
                                        // "7" passes, "5" fails, "abc" fails and "" passes.
                                        if (!string.IsNullOrEmpty(ReturnComponentValue(ruleChecker.Component).ToString()))
                                        {
                                            // All three conditions must hold. If the limit text
                                            // fails to parse, every non-empty value fails
                                            // regardless of its size.
                                            if (limitParsed && actualParsed && actual > limit)
                                            { }
                                            else
                                            {
                                                ok = false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            // Minor mirrors Major with a strict less-than: the component value
                            // must be below ContentOperation.
                            case TypeRule.Minor:
                                {
                                    if (ruleChecker.Component is DatePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.DatePicker))
                                    {
                                        // With a rule date of 10/01, the value 09/01 passes and
                                        // 10/01 fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime dt1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.Date < dt1.Date)
                                        {
                                        }
                                        else
                                        {
                                            // An unparsable rule date fails every value here as
                                            // well.
                                            ok = false;
                                        }
                                    }
                                    else if (ruleChecker.Component is TimePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.TimePicker))
                                    {
                                        // Strict on time of day. With a limit of 18:00, the value
                                        // 17:59 passes and 18:00 fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime time1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime time2) && time2.TimeOfDay < time1.TimeOfDay)
                                        {
                                        }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                    else
                                    {
                                        // Parsing mirrors Major: both sides use the current
                                        // culture's number format.
                                        double limit = 0;
                                        double actual = 0;
                                        var limitParsed = double.TryParse(rule.ContentOperation.ToString(), out limit);
                                        var actualParsed = double.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out actual);
                                        // As in Major, an empty value skips the comparison. With a
                                        // limit of 5, "3" passes, "5" fails and "" passes.
                                        if (!string.IsNullOrEmpty(ReturnComponentValue(ruleChecker.Component).ToString()))
                                        {
                                            // The sign is kept by the parse, so with a limit of 0
                                            // the value "-1" passes.
                                            if (limitParsed && actualParsed && actual < limit)
                                            { }
                                            else
                                            {
                                                ok = false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            // MajorOrEquals is the inclusive form of Major, and equality passes on
                            // every branch.
                            case TypeRule.MajorOrEquals:
                                {
                                    if (ruleChecker.Component is DatePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.DatePicker))
                                    {
                                        // With a rule date of 10/01, both 10/01 and 11/01 pass,
                                        // while 09/01 fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime dt1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.Date >= dt1.Date)
                                        {
                                        }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                    else if (ruleChecker.Component is TimePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.TimePicker))
                                    {
                                        // Inclusive on time of day. With a limit of 09:00, the
                                        // value 09:00 passes and 08:59 fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime time1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime time2) && time2.TimeOfDay >= time1.TimeOfDay)
                                        {
                                        }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                    else
                                    {
                                        double limit = 0;
                                        double actual = 0;
                                        var limitParsed = double.TryParse(rule.ContentOperation.ToString(), out limit);
                                        var actualParsed = double.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out actual);
                                        // With a limit of 5, "5" and "6" pass, "4" fails, and ""
                                        // passes without any comparison.
                                        if (!string.IsNullOrEmpty(ReturnComponentValue(ruleChecker.Component).ToString()))
                                        {
                                            if (limitParsed && actualParsed && actual >= limit)
                                            { }
                                            else
                                            {
                                                ok = false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            // MinorOrEquals is the inclusive form of Minor: the value may equal
                            // ContentOperation.
                            case TypeRule.MinorOrEquals:
                                {
                                    if (ruleChecker.Component is DatePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.DatePicker))
                                    {
                                        // With a rule date of 10/01, both 10/01 and 09/01 pass,
                                        // while 11/01 fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime dt1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.Date <= dt1.Date)
                                        {
                                        }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                    else if (ruleChecker.Component is TimePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.TimePicker))
                                    {
                                        // With a limit of 18:00, the value 18:00 passes and 18:01
                                        // fails.
                                        if (DateTime.TryParse(rule.ContentOperation.ToString(), out DateTime time1) && DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime time2) && time2.TimeOfDay <= time1.TimeOfDay)
                                        {
                                        }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                    else
                                    {
                                        double limit = 0;
                                        double actual = 0;
                                        var limitParsed = double.TryParse(rule.ContentOperation.ToString(), out limit);
                                        var actualParsed = double.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out actual);
                                        // With a limit of 5, "5" and "4" pass, "6" fails and ""
                                        // passes. Text made only of spaces, such as "  ", is not
                                        // empty by this test but does not parse, so it fails.
                                        if (!string.IsNullOrEmpty(ReturnComponentValue(ruleChecker.Component).ToString()))
                                        {
                                            if (limitParsed && actualParsed && actual <= limit)
                                            { }
                                            else
                                            {
                                                ok = false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            // Between needs two bounds from ContentOperation. Each branch first
                            // builds the pair and then tests whether the value lies strictly
                            // inside it.
                            case TypeRule.Between:
                                // The same date test as in the other cases picks the branch.
                                // ContentOperation is read as dates here and in the time branch,
                                // and as numbers only in the final branch.
                                if (ruleChecker.Component is DatePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.DatePicker))
                                {
                                    // These Now values are always overwritten below. When a bound
                                    // is missing, it becomes DateTime.MinValue through
                                    // ElementAtOrDefault.
                                    var lowerBound = DateTime.Now;
                                    var upperBound = DateTime.Now;
                                    // ContentOperation may already be a typed list, or anything
                                    // whose ToString() is a JSON array of dates. Element 0 is the
                                    // lower bound and element 1 the upper bound.
                                    if (rule.ContentOperation is List<DateTime>)
                                    {
                                        // ElementAtOrDefault does not throw for a short list. An
                                        // empty or one-item list leaves the missing bound as
                                        // DateTime.MinValue.
                                        lowerBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(0);
                                        upperBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(1);
                                    }
                                    else
                                    {
                                        // Starts as an empty list, so a failed deserialization
                                        // still leaves bounds usable by ElementAtOrDefault below.
                                        List<DateTime> bounds = new List<DateTime>();
                                        // This inner try keeps a malformed bound list away from
                                        // the outer catch. The rule is then evaluated against
                                        // default bounds and fails with the rule's own message.
                                        try
                                        {
                                            // If deserialization throws, the failure is logged and
                                            // bounds stays empty. Both bounds then become
                                            // MinValue, so no date can be strictly between them
                                            // and the rule fails.
                                            bounds = JsonConvert.DeserializeObject<List<DateTime>>(rule.ContentOperation.ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            // Falling back to a new UserClient for the username
                                            // avoids dereferencing a null Session.User while
                                            // logging.
                                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRule TypeRule.Between DatePicker", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                                        }
                                        // If the JSON text is the literal null, DeserializeObject
                                        // returns null instead of throwing. ElementAtOrDefault on
                                        // a null list then throws ArgumentNullException into the
                                        // outer catch, which shows the generic error toast.
                                        lowerBound = bounds.ElementAtOrDefault(0);
                                        upperBound = bounds.ElementAtOrDefault(1);
                                    }

                                    // Between is exclusive at both ends. With bounds 01/01 and
                                    // 10/01, the value 01/01 fails and 02/01 passes.
                                    if (DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.Date > lowerBound.Date && dt2.Date < upperBound.Date)
                                    {
                                    }
                                    else
                                    {
                                        // Unlike the numeric branch, an empty value does not pass
                                        // here. A blank or unparsable date fails Between.
                                        ok = false;
                                    }
                                }
                                else if (ruleChecker.Component is TimePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.TimePicker))
                                {
                                    // The time branch builds its bounds exactly as the date branch
                                    // does; only the comparison differs.
                                    var lowerBound = DateTime.Now;
                                    var upperBound = DateTime.Now;
                                    // A List<DateTime> is used directly. Its date parts do not
                                    // matter, because only TimeOfDay is compared.
                                    if (rule.ContentOperation is List<DateTime>)
                                    {
                                        lowerBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(0);
                                        upperBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(1);
                                    }
                                    else
                                    {
                                        List<DateTime> bounds = new List<DateTime>();
                                        try
                                        {
                                            // Time bounds are still deserialized as full DateTime
                                            // values, so each item must be something Json.NET can
                                            // convert to DateTime.
                                            bounds = JsonConvert.DeserializeObject<List<DateTime>>(rule.ContentOperation.ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            // This log label reads "Between DatePicker" even
                                            // though this branch handles time pickers.
                                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRule TypeRule.Between DatePicker", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                                        }
                                        // A missing time bound becomes MinValue, whose TimeOfDay
                                        // is midnight. With only a lower bound, the upper bound is
                                        // 00:00 and no time can be below it.
                                        lowerBound = bounds.ElementAtOrDefault(0);
                                        upperBound = bounds.ElementAtOrDefault(1);
                                    }

                                    // Only the time parts of the bounds and the value are
                                    // compared, exclusive at both ends. A value of 08:00 passes
                                    // between 07:00 and 09:00, while 07:00 itself fails.
                                    if (DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.TimeOfDay > lowerBound.TimeOfDay && dt2.TimeOfDay < upperBound.TimeOfDay)
                                    {
                                    }
                                    else
                                    {
                                        // A blank or unparsable time value fails, because TryParse
                                        // is part of the condition.
                                        ok = false;
                                    }
                                }
                                else
                                {
                                    // Numeric bounds start at 0, which is also what a missing
                                    // element yields.
                                    double lowerBound = 0;
                                    double upperBound = 0;
                                    // A missing numeric bound becomes 0. With the list [10] the
                                    // upper bound is 0, so no value can pass.
                                    if (rule.ContentOperation is List<double>)
                                    {
                                        // Only a List<double> is read directly. A list of any
                                        // other number type does not match this test and is read
                                        // through its ToString text instead.
                                        lowerBound = (rule.ContentOperation as List<double>).ElementAtOrDefault(0);
                                        upperBound = (rule.ContentOperation as List<double>).ElementAtOrDefault(1);
                                    }
                                    else
                                    {
                                        List<double> bounds = new List<double>();
                                        try
                                        {
                                            // Text such as [10, 20] gives the bounds 10 and 20.
                                            // Text that is not a JSON array of numbers throws into
                                            // the catch below and leaves both bounds at 0.
                                            bounds = JsonConvert.DeserializeObject<List<double>>(rule.ContentOperation.ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            // The failure is only logged here, and evaluation
                                            // continues with the default bounds.
                                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRule TypeRule.Between", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                                        }
                                        lowerBound = bounds.ElementAtOrDefault(0);
                                        upperBound = bounds.ElementAtOrDefault(1);
                                    }
                                    var actual = 0.0;
                                    // The value is parsed before the emptiness test, in the same
                                    // order as in the single-limit operators.
                                    var actualParsed = double.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out actual);
                                    // As with the other numeric operators, an empty value passes.
                                    // With bounds [10, 20], the value 10 fails Between, 15 passes,
                                    // and "" passes.
                                    if (!string.IsNullOrEmpty(ReturnComponentValue(ruleChecker.Component).ToString()))
                                    {
                                        // The bounds are not reordered. With [20, 10] no value can
                                        // be above 20 and below 10, so every non-empty value
                                        // fails.
                                        if (actualParsed && actual > lowerBound && actual < upperBound)
                                        { }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                }
                                // A Between rule that passes reaches the ok test below, and the
                                // next rule is checked.
                                break;
                            // BetweenOrEquals reads its bounds the same way as Between but
                            // compares inclusively on every branch.
                            case TypeRule.BetweenOrEquals:
                                if (ruleChecker.Component is DatePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.DatePicker))
                                {
                                    var lowerBound = DateTime.Now;
                                    var upperBound = DateTime.Now;
                                    if (rule.ContentOperation is List<DateTime>)
                                    {
                                        lowerBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(0);
                                        upperBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(1);
                                    }
                                    else
                                    {
                                        List<DateTime> bounds = new List<DateTime>();
                                        try
                                        {
                                            bounds = JsonConvert.DeserializeObject<List<DateTime>>(rule.ContentOperation.ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRule TypeRule.Between DatePicker", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                                        }
                                        // With a missing upper bound of MinValue, no parsed date
                                        // can be on or before it unless it falls on that same
                                        // earliest day.
                                        lowerBound = bounds.ElementAtOrDefault(0);
                                        upperBound = bounds.ElementAtOrDefault(1);
                                    }

                                    // BetweenOrEquals is inclusive. With bounds 01/01 and 10/01,
                                    // both 01/01 and 10/01 pass.
                                    if (DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.Date >= lowerBound.Date && dt2.Date <= upperBound.Date)
                                    {
                                    }
                                    else
                                    {
                                        // An empty or unparsable date fails here, even though the
                                        // range is inclusive.
                                        ok = false;
                                    }
                                }
                                else if (ruleChecker.Component is TimePicker || (ruleChecker.Component is BaseUIObject && (ruleChecker.Component as BaseUIObject).Object.Type == TypeUI.TimePicker))
                                {
                                    var lowerBound = DateTime.Now;
                                    var upperBound = DateTime.Now;
                                    if (rule.ContentOperation is List<DateTime>)
                                    {
                                        lowerBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(0);
                                        upperBound = (rule.ContentOperation as List<DateTime>).ElementAtOrDefault(1);
                                    }
                                    else
                                    {
                                        List<DateTime> bounds = new List<DateTime>();
                                        try
                                        {
                                            // The time bounds use the same date-time list format
                                            // as the date branch.
                                            bounds = JsonConvert.DeserializeObject<List<DateTime>>(rule.ContentOperation.ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRule TypeRule.Between DatePicker", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                                        }
                                        lowerBound = bounds.ElementAtOrDefault(0);
                                        upperBound = bounds.ElementAtOrDefault(1);
                                    }

                                    // With bounds 07:00 and 09:00, both 07:00 and 09:00 pass here,
                                    // while 06:59 and 09:01 fail.
                                    if (DateTime.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out DateTime dt2) && dt2.TimeOfDay >= lowerBound.TimeOfDay && dt2.TimeOfDay <= upperBound.TimeOfDay)
                                    {
                                    }
                                    else
                                    {
                                        ok = false;
                                    }
                                }
                                else
                                {
                                    double lowerBound = 0;
                                    double upperBound = 0;
                                    if (rule.ContentOperation is List<double>)
                                    {
                                        lowerBound = (rule.ContentOperation as List<double>).ElementAtOrDefault(0);
                                        upperBound = (rule.ContentOperation as List<double>).ElementAtOrDefault(1);
                                    }
                                    else
                                    {
                                        List<double> bounds = new List<double>();
                                        try
                                        {
                                            // Text that is not a JSON array of numbers throws and
                                            // the catch logs it. Both bounds then stay 0, so only
                                            // a value of exactly 0 passes this inclusive test.
                                            bounds = JsonConvert.DeserializeObject<List<double>>(rule.ContentOperation.ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRule TypeRule.BetweenOrEquals", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                                        }
                                        lowerBound = bounds.ElementAtOrDefault(0);
                                        upperBound = bounds.ElementAtOrDefault(1);
                                    }
                                    var actual = 0.0;
                                    var actualParsed = double.TryParse(ReturnComponentValue(ruleChecker.Component).ToString(), out actual);
                                    if (!string.IsNullOrEmpty(ReturnComponentValue(ruleChecker.Component).ToString()))
                                    {
                                        // This is the inclusive numeric range. With bounds [10,
                                        // 20], both 10 and 20 pass, while 9.99 fails. An empty
                                        // value still passes.
                                        if (actualParsed && actual >= lowerBound && actual <= upperBound)
                                        { }
                                        else
                                        {
                                            ok = false;
                                        }
                                    }
                                }
                                break;
                            default:
                                // An operator without a case returns true at once. This ends the
                                // whole check, so later rules and later checkers are never
                                // evaluated.
                                return true;
                        }
                        // ok is reset for each rule, so only this rule's result decides. The first
                        // failure wins and no further messages are shown.
                        if (!ok)
                        {
                            // ValidationMessage is passed as it is, so the toast names the field
                            // only if the message itself does.
                            DependencyService.Get<IGetToast>().GetToast(rule.ValidationMessage, "", false);
                            // Returning from inside both loops skips every remaining rule and
                            // checker at once.
                            return false;
                        }
                    }
                }
                // Reached after every rule of every checker has passed, or at once for an empty
                // listRule.
                return true;
            }
            catch (Exception e)
            {
                // The log uses the same null-safe user lookup as the catches in the Between cases.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRule", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                // Unlike a rule failure, this toast is generic and does not say which rule broke.
                DependencyService.Get<IGetToast>().GetToast("Errore durante il controllo delle regole", "", false);
                return false;
            }
        }

        /// <summary>
        /// Builds one regex check for every field with a pattern that the user can see and then
        /// validates them all. A section is included when it is not cloneable and either has no
        /// role restriction or lists the current user's RoleId.
        /// </summary>
        public bool CheckAllRegex()
        {
            // One try covers both gathering and checking. Any exception while walking
            // Session.Pages or the conditions lands in the single catch.
            try
            {
                // Checks are collected in page, section, row and column order, and CheckRegex
                // keeps that order, so the first field in it that fails decides the message.
                List<RegexChecker> regexList = new List<RegexChecker>();
                foreach (var page in Session.Pages.Objects)
                {
                    foreach (var section in page.Objects)
                    {
                        // An empty ListRolesVisibility means the section is visible to everyone.
                        // Session.User is dereferenced here without a null test, so a null user
                        // ends up in the catch and returns false.
                        if (!section.CanCloneSection && (section.ListRolesVisibility.Count <= 0 || section.ListRolesVisibility.Contains(Session.User.RoleId)))
                        {
                            foreach (var row in section.Objects)
                            {
                                // Fields are checked column by column, Column1 to Column4, within
                                // each row. This order decides which message appears first.
                                var totalObjects = new List<BaseUIObject>();
                                totalObjects.AddRange(row.Column1.Objects);
                                totalObjects.AddRange(row.Column2.Objects);
                                totalObjects.AddRange(row.Column3.Objects);
                                totalObjects.AddRange(row.Column4.Objects);
                                // Only fields with a non-empty Regex are collected. A field with a
                                // pattern but no RegexMessage is still checked.
                                foreach (var obj in totalObjects.Where(x => !string.IsNullOrEmpty(x.Regex)))
                                {
                                    // Each field adds one checker pairing it with its own pattern
                                    // and message, so two fields that share a pattern each get a
                                    // separate check.
                                    regexList.Add(new RegexChecker(obj, obj.Regex, obj.RegexMessage));
                                }
                            }
                        }
                    }
                }
                var notCheckList = new List<RegexChecker>();
                // Every collected check is tested against every condition, so the work grows with
                // the number of fields times the number of conditions.
                foreach (var item in regexList)
                {
                    // Unlike CheckPrimaryObject, this code does not call GetValueOfComponent for
                    // the commander before calling CheckCondition.
                    foreach (var cond in Session.AppContent.ListConditions)
                    {
                        // A field is excluded only when some condition can hide it and
                        // CheckCondition leaves check as false. A field can be added here once per
                        // matching condition. Remove takes out one instance per call, so each
                        // duplicate is removed in turn.
                        if (cond.CommandedObjects.Any(x => x.Object.Equals((item.Component as BaseUIObject).Name) && x.Action == ActionType.hidden))
                        {
                            // Starts true, as in CheckPrimaryObject, so the field stays checked
                            // unless CheckCondition clears it.
                            var check = true;
                            ComponentObject.CheckCondition(cond, (item.Component as BaseUIObject).Name, ref check);
                            if (!check)
                            {
                                notCheckList.Add(item);
                            }
                        }
                    }
                }
                // Removal happens after the loop, because removing items from regexList while
                // enumerating it would throw.
                foreach (var item in notCheckList)
                {
                    regexList.Remove(item);
                }
                // The filtered list goes to CheckRegex, which shows the toast for the first
                // mismatch. An empty list passes.
                return CheckRegex(regexList);
            }
            catch (Exception e)
            {
                // Unlike CheckRule and CheckRegex, this catch shows no toast. It only logs the
                // error and returns false.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckAllRegex", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                return false;
            }
        }

        /// <summary>
        /// Validates each value against its pattern in list order. The first mismatch shows its
        /// RegexMessage and returns false.
        /// </summary>
        public static bool CheckRegex(List<RegexChecker> listRegex)
        {
            // The whole loop shares one try, so a single bad pattern stops the checks of every
            // later field.
            try
            {
                // Checks run in list order, so the caller's ordering decides which message is
                // shown.
                foreach (RegexChecker rule in listRegex)
                {
                    // Matching ignores case. Match succeeds if the pattern is found anywhere in
                    // the value, so a pattern that is not anchored with ^ and $ accepts extra text
                    // around a match. A null or invalid pattern throws and is handled by the
                    // catch.
                    Regex regex = new Regex(rule.Regex, RegexOptions.IgnoreCase);
                    // The pattern is compiled before the value is read or tested for emptiness, so
                    // an invalid pattern reaches the catch even when the field is blank.
                    Object value = ReturnComponentValue(rule.Component);
                    // A null value is treated as empty. Empty values are not matched at all, so a
                    // blank field passes here and only IsRequired can reject it.
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                    // Only IsNullOrEmpty is used, so a value made of spaces is matched against the
                    // pattern and can fail it.
                    if (!string.IsNullOrEmpty(value.ToString()))
                    {
                        // With the pattern [0-9]+, the value abc12 passes, because digits are
                        // found inside it.
                        if (!(regex.Match(value.ToString()).Success))
                        {
                            // The field's own message is shown, and all remaining checks are
                            // skipped.
                            DependencyService.Get<IGetToast>().GetToast(rule.RegexMessage, "", false);
                            return false;
                        }
                    }
                }
                // Reached only when every non-empty value matched, and also for an empty list.
                return true;
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckRegex", string.Empty, e.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                // A pattern that cannot be compiled, or any other exception, fails the whole check
                // with a generic toast and is logged.
                DependencyService.Get<IGetToast>().GetToast("Errore durante il controllo dei regex", "", false);
                return false;
            }
        }
    }
}
