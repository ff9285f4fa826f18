/*
 * Describes one form element for the UI: its identity, label, placeholder, validation regex and
 * message, alignment, value, size, colours, font size, rules, value type and confirmation dialog.
 * It may also carry a RegularExpression that holds further BaseUIObject children. The copy
 * constructor makes a deep copy of that child tree, new BaseObject and DialogMessages instances
 * and a new ListRule list. The full constructor stores each argument as given.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CalbeVo
{
	public class BaseUIObject
	{
		#region Constructors

		/// <summary>
		/// Object is never null after this constructor, FontSize defaults to 16 and ListRule is
		/// empty. The copy constructor relies on these defaults.
		/// </summary>
		public BaseUIObject()
		{
			Object = new BaseObject();
			FontSize = 16;
			ListRule = new List<Rule>();
		}

		/// <summary>
		/// The source's Id, Name and Type are copied into the BaseObject made by this(). When the
		/// source's Object is null, the copy keeps an empty BaseObject instead of null.
		/// </summary>
		public BaseUIObject(BaseUIObject obj) : this()
		{
			if (obj.Object != null)
			{
				Object.Id = obj.Object.Id;
				Object.Name = obj.Object.Name;
				Object.Type = obj.Object.Type;
			}

			Label = obj.Label;
			Placeholder = obj.Placeholder;
			Regex = obj.Regex;
			RegexMessage = obj.RegexMessage;
			Align = obj.Align;
			Value = obj.Value;
			HeightRequest = obj.HeightRequest;
			WidthRequest = obj.WidthRequest;
			IsEnabled = obj.IsEnabled;
			Column = obj.Column;

			// this() leaves ObjectExpression null, so the copy gets an expression of its own when
			// the source has one.
			if (obj.ObjectExpression != null)
			{
				ObjectExpression = new RegularExpression();
				ObjectExpression.Id = obj.ObjectExpression.Id;
				ObjectExpression.Result = obj.ObjectExpression.Result;
				ObjectExpression.StyleIdToRefer = obj.ObjectExpression.StyleIdToRefer;
				ObjectExpression.Type = obj.ObjectExpression.Type;

				List<BaseUIObject> newObjs = new List<BaseUIObject>();
				// Each child is copied through this same constructor, so nesting of any depth is
				// copied. A null Objects list on the source throws here.
				foreach (var item in obj.ObjectExpression.Objects)
				{
					newObjs.Add(new BaseUIObject(item));
				}
				ObjectExpression.Objects = newObjs;
			}

			// Thickness is a struct, so the margin is copied by value.
			Margin = obj.Margin;
			BackgroundColor = obj.BackgroundColor;
			TextColor = obj.TextColor;
			FontSize = obj.FontSize;
			// A new list with the same Rule instances. A null ListRule on the source throws.
			ListRule = new List<Rule>(obj.ListRule);
			TypeValue = obj.TypeValue;
			// Stays null on the copy when the source has no dialog.
			if (obj.DialogMessages != null)
			{
				DialogMessages = new DialogMessages(obj.DialogMessages);
			}
		}

		public BaseUIObject(BaseObject @object, String label, object placeholder, String regex, string regexMessage, AlignElement align, object value, string heightRequest,
			string widthRequest, bool isEnabled, RegularExpression objectExpression, Thickness margin, string backgroundColor, string textColor, double fontsize, List<Rule> listRule,
			TypeObjectValue typeValue, DialogMessages dialog) : this()
		{
			Object = @object;
			Label = label;
			Placeholder = placeholder;
			Regex = regex;
			RegexMessage = regexMessage;
			Align = align;
			Value = value;
			HeightRequest = heightRequest;
			WidthRequest = widthRequest;
			IsEnabled = isEnabled;
			ObjectExpression = objectExpression;
			Margin = margin;
			BackgroundColor = backgroundColor;
			TextColor = textColor;
			FontSize = fontsize;
			ListRule = listRule;
			TypeValue = typeValue;
			DialogMessages = dialog;
		}

		#endregion

		#region [ Propietties ]

		public BaseObject Object { get; set; }
		public String Label { get; set; }
		public object Placeholder { get; set; }
		public String Regex { get; set; }
		public string RegexMessage { get; set; }
		public AlignElement Align { get; set; }
		public object Value { get; set; }
		public string HeightRequest { get; set; }
		public string WidthRequest { get; set; }
		public bool IsEnabled { get; set; }
		public Int32 Column { get; set; }
		public RegularExpression ObjectExpression { get; set; }
		public Thickness Margin { get; set; }
		public string BackgroundColor { get; set; }
		public string TextColor { get; set; }
		public double FontSize { get; set; }
		public List<Rule> ListRule { get; set; }
		/// <summary>
		/// Never throws on a null Object. It reads Name from a fresh BaseObject instead and so
		/// returns null.
		/// </summary>
		public string Name { get { return (Object ?? new BaseObject()).Name; } }
		public TypeObjectValue TypeValue { get; set; }
		public DialogMessages DialogMessages { get; set; }

		#endregion

	}
}
