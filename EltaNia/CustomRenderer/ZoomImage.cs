/*
 * Declares an Image subclass whose OpenPopup pushes an ImageZoomPopup for the current Source,
 * skipping the call when Source is null, and whose ClosePopup pops the top popup.
 */
using EltaNia.Popup;
using EltaNia.UIControls;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class ZoomImage : Image
    {
        public bool IsLongClick { get; set; }
        public SliderPhotoView Slider { get; set; }
        public RelativeLayout ViewContent { get; set; }


        public async void OpenPopup()
        {
            if(Source != null )
                await Navigation.PushPopupAsync(new ImageZoomPopup(Source));
        }

        public async void ClosePopup()
        {
            await Navigation.PopPopupAsync();
        }

    }
}
