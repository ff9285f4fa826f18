/*
 * Calls the form's static checks directly, with no page on screen. Rule operators go through
 * MainPage.CheckRule, condition types through ComponentObject.CheckCondition, and primary-object
 * descriptions through ConfirmPopup.GetPrimaryObjectDescription. Each case sits at the value where
 * the result flips. The condition and description cases first place their fields in a one-section,
 * one-row PageList, because those methods look fields up by name.
 */
using CalbeVo;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using System.Collections.Generic;
using Xunit;

namespace EltaNia.Tests
{
    /// <summary>
    /// The operators of the form's rules and conditions and the kinds of primary object, each at
    /// the edge where it must tell pass from fail.
    /// </summary>
    public class FormRulesTests : AppTest
    {
        public FormRulesTests()
        {
            // The checks toast and log through the phone's services.
            StartApp();
        }

        /// <summary>
        /// Every field gets id 1, and its value is the raw string from the case, so each check must
        /// parse that value itself.
        /// </summary>
        private static BaseUIObject FieldOf(string name, TypeUI type, object value) => new BaseUIObject { Object = new BaseObject(1, name, type), Value = value };

        /// <summary>
        /// The edges pinned here are these. A blank " " fails IsRequired. "Guasto " equals "Guasto"
        /// once trimmed. Major fails on 5 vs 5 and on "abc", but an empty number passes. Between
        /// excludes its ends (10 in [10,20] fails), while BetweenOrEquals includes them (20
        /// passes). Dates compare only the day, so 18:00 is not after 08:00 on the same day. Times
        /// compare only the time of day, and their bounds come as a JSON string array.
        /// </summary>
        [Theory]
        [InlineData(TypeRule.IsRequired, TypeUI.Text, " ", "", false)]
        [InlineData(TypeRule.IsRequired, TypeUI.Text, "x", "", true)]
        [InlineData(TypeRule.Equals, TypeUI.Text, "Guasto ", "Guasto", true)]
        [InlineData(TypeRule.Equals, TypeUI.Text, "Verifica", "Guasto", false)]
        [InlineData(TypeRule.Major, TypeUI.Number, "5", "5", false)]
        [InlineData(TypeRule.Major, TypeUI.Number, "5.5", "5", true)]
        [InlineData(TypeRule.Major, TypeUI.Number, "abc", "5", false)]
        [InlineData(TypeRule.Major, TypeUI.Number, "", "5", true)]
        [InlineData(TypeRule.Minor, TypeUI.Number, "5", "5", false)]
        [InlineData(TypeRule.Minor, TypeUI.Number, "4", "5", true)]
        [InlineData(TypeRule.MajorOrEquals, TypeUI.Number, "5", "5", true)]
        [InlineData(TypeRule.MajorOrEquals, TypeUI.Number, "4", "5", false)]
        [InlineData(TypeRule.MinorOrEquals, TypeUI.Number, "5", "5", true)]
        [InlineData(TypeRule.MinorOrEquals, TypeUI.Number, "6", "5", false)]
        [InlineData(TypeRule.Between, TypeUI.Number, "10", "[10,20]", false)]
        [InlineData(TypeRule.Between, TypeUI.Number, "15", "[10,20]", true)]
        [InlineData(TypeRule.BetweenOrEquals, TypeUI.Number, "20", "[10,20]", true)]
        [InlineData(TypeRule.BetweenOrEquals, TypeUI.Number, "21", "[10,20]", false)]
        [InlineData(TypeRule.Major, TypeUI.Date, "2024-05-01T18:00:00", "2024-05-01T08:00:00", false)]
        [InlineData(TypeRule.Minor, TypeUI.Date, "2024-04-30", "2024-05-01", true)]
        [InlineData(TypeRule.Equals, TypeUI.Time, "2024-05-03T10:30:00", "2024-01-01T10:30:00", true)]
        [InlineData(TypeRule.Between, TypeUI.Time, "2024-05-03T07:00:00", "[\"2024-01-01T07:00:00\",\"2024-01-01T09:00:00\"]", false)]
        [InlineData(TypeRule.BetweenOrEquals, TypeUI.Date, "2024-01-10", "[\"2024-01-01\",\"2024-01-10\"]", true)]
        public void EachRuleOperatorPassesOnlyWhereItSays(TypeRule operatorCheck, TypeUI type, string value, string content, bool passes)
        {
            // A single rule with a generic message is enough here. Only the pass or fail result is
            // asserted.
            RuleChecker checker = new RuleChecker(FieldOf("Campo", type, value), new List<Rule> { new Rule(1, operatorCheck, "Valore non valido", content) });

            Assert.Equal(passes, MainPage.CheckRule(new List<RuleChecker> { checker }));
        }

        [Fact]
        public void TheFirstFailingRuleInOperatorOrderGivesItsMessage()
        {
            // The value 3 breaks both rules, and Between is listed first. The toast still carries
            // Major's message, so the checks run in operator order, not in list order.
            RuleChecker checker = new RuleChecker(FieldOf("Campo", TypeUI.Number, "3"), new List<Rule>
            {
                new Rule(1, TypeRule.Between, "Tra 10 e 20", "[10,20]"),
                new Rule(2, TypeRule.Major, "Maggiore di 5", "5")
            });

            Assert.False(MainPage.CheckRule(new List<RuleChecker> { checker }));
            // Toasts[^1] is the last toast shown, the one this failing check raised.
            Assert.Equal("Maggiore di 5", Host.PhoneHost.Toasts[^1]);
        }

        /// <summary>
        /// Unlike the rule operators, Equals here ignores case ("GUASTO" holds against "guasto").
        /// Between also includes its ends (10 in [10,20] holds). An empty Undefined always holds.
        /// </summary>
        [Theory]
        [InlineData(TypeRule.Undefined, "", "", true)]
        [InlineData(TypeRule.Filled, "", "", false)]
        [InlineData(TypeRule.Filled, "x", "", true)]
        [InlineData(TypeRule.Equals, "GUASTO", "guasto", true)]
        [InlineData(TypeRule.Equals, "Verifica", "Guasto", false)]
        [InlineData(TypeRule.LessOrEqutal, "5", "5", true)]
        [InlineData(TypeRule.LessOrEqutal, "6", "5", false)]
        [InlineData(TypeRule.HigherOrEqual, "5", "5", true)]
        [InlineData(TypeRule.HigherOrEqual, "4", "5", false)]
        [InlineData(TypeRule.Less, "5", "5", false)]
        [InlineData(TypeRule.Less, "4", "5", true)]
        [InlineData(TypeRule.Higher, "5", "5", false)]
        [InlineData(TypeRule.Higher, "6", "5", true)]
        [InlineData(TypeRule.Between, "10", "[10,20]", true)]
        [InlineData(TypeRule.Between, "21", "[10,20]", false)]
        [InlineData(TypeRule.NotBetween, "15", "[10,20]", false)]
        [InlineData(TypeRule.NotBetween, "21", "[10,20]", true)]
        public void EachConditionTypeHoldsOnlyWhereItSays(TypeRule conditionType, string commanderValue, string condition, bool holds)
        {
            // CheckCondition gets only field names, so the commander named "Comandante" and its
            // value must be reachable through Session.Pages.
            PageList pages = new PageList();
            pages.Objects.Add(new SectionUIList(new List<SectionUIDefinition> { new SectionUIDefinition() }));
            RowUI row = new RowUI();
            row.Column1.Objects.Add(FieldOf("Comandante", TypeUI.Text, commanderValue));
            pages.Objects[0].Objects[0].Objects.Add(row);
            Session.Pages = pages;
            Condition rule = new Condition("c1", "Comandante", new List<CommandedObjects> { new CommandedObjects("Comandato", conditionType, condition, ActionType.Show) });

            // respected starts true and goes in by ref. The result is whatever the call leaves in
            // it.
            bool respected = true;
            ComponentObject.CheckCondition(rule, "Comandato", ref respected);

            Assert.Equal(holds, respected);
        }

        /// <summary>
        /// Single gives the first field, "Rossi". Concatenation joins the non-empty values with " -
        /// ", skipping the empty Note. Formatted fills each @ in turn with Cliente, Note and Citta,
        /// so the empty Note leaves "()". Custom gives an empty string.
        /// </summary>
        [Theory]
        [InlineData(EnumPrimaryObject.Single, "", "Rossi")]
        [InlineData(EnumPrimaryObject.Concatenation, "", "Rossi - Bergamo")]
        [InlineData(EnumPrimaryObject.Formatted, "Cliente @ (@) @", "Cliente Rossi () Bergamo")]
        [InlineData(EnumPrimaryObject.Custom, "", "")]
        public void EachKindOfPrimaryObjectDescribesTheRecord(EnumPrimaryObject type, string formatted, string description)
        {
            PageList pages = new PageList();
            pages.Objects.Add(new SectionUIList(new List<SectionUIDefinition> { new SectionUIDefinition() }));
            RowUI row = new RowUI();
            row.Column1.Objects.Add(FieldOf("Cliente", TypeUI.Text, "Rossi"));
            row.Column2.Objects.Add(FieldOf("Note", TypeUI.Text, ""));
            row.Column3.Objects.Add(FieldOf("Citta", TypeUI.Text, "Bergamo"));
            pages.Objects[0].Objects[0].Objects.Add(row);
            // The field list order, Cliente, Note, Citta, is the order the @ slots and the
            // concatenation take.
            PrimaryObject primary = new PrimaryObject(type, new List<string> { "Cliente", "Note", "Citta" }, " - ") { FormattedText = formatted };

            Assert.Equal(description, ConfirmPopup.GetPrimaryObjectDescription(primary, pages.Objects));
        }
    }
}
