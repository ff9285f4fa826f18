/*
 * Plays one video in a popup through the shared CrossMediaManager player. When offline it plays
 * the file at the item's path; when online it plays the item's stream instead. Tapping the video
 * toggles play and pause, and the player is stopped whenever the popup disappears.
 */
using System;
using System.IO;
using MediaManager;
using EltaNia.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup {

    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class VideoPlayerPopup : Rg.Plugins.Popup.Pages.PopupPage {
        public VideoPlayerPopup ()
        {
            InitializeComponent ();
            CrossMediaManager.Current.KeepScreenOn = true;
            CrossMediaManager.Current.RetryPlayOnFailed = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the screen-on and retry settings are applied
        /// before playback starts.
        /// </summary>
        public VideoPlayerPopup (PhotoVideoToSend video, bool isOnline) : this ()
        {
            labelTitle.Text = Path.GetFileName (video.FilePath);
            // Clears the shared player's existing queue on play, so only this video plays.
            CrossMediaManager.Current.ClearQueueOnPlay = true;
            if (!isOnline) {
                CrossMediaManager.Current.Play (new FileInfo (video.FilePath));
            } else {
                CrossMediaManager.Current.Play (video.Stream, Path.GetFileName (video.FilePath));
            }
        }

        private void OnVideoTapped (object sender, EventArgs e)
        {
            CrossMediaManager.Current.PlayPause ();
        }

        private async void OnCloseTapped (object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync (true);
        }

        protected override bool OnBackButtonPressed ()
        {
            return false;
        }

        protected override void OnDisappearing ()
        {
            base.OnDisappearing ();
            // The player is shared and outlives this page, so without this stop the video would
            // keep playing after the popup closes.
            CrossMediaManager.Current.Stop ();
        }
    }
}
