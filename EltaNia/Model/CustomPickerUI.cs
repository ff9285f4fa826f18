/*
 * Pairs a DictionaryAppCustomValues item with a CustomStackPicker. The parameterless constructor
 * creates new instances of both, so neither property starts null.
 */
using EltaNia.CustomRenderer;
using CalbeVo;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EltaNia.Model
{
    public class CustomPickerUI
    {
        public CustomPickerUI()
        {
            Item = new DictionaryAppCustomValues();
            Stack = new CustomStackPicker();            
        }

        /// <summary>
        /// Chains to the parameterless constructor, so two default objects are built and then
        /// replaced; passing null leaves that property null.
        /// </summary>
        public CustomPickerUI(DictionaryAppCustomValues item, CustomStackPicker stack) : this()
        {
            Item = item;
            Stack = stack;            
        }

        public DictionaryAppCustomValues Item { get; set; }
        public CustomStackPicker Stack { get; set; }
        
    }
}
