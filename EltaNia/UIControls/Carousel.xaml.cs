/*
 * Shows a list of photos one at a time, with previous and next arrows, a delete icon and a caption
 * entry. The arrow handlers first save the current caption through OnDescriptionTextChanged, then
 * move _indexPhoto and call SetImage, which queues the screen update onto the main thread. While
 * that update waits, isImagePending blocks caption writes. Caption edits go onto the PhotoVideo,
 * into the lists of the optional SliderPhotoView, and, for photos with IsFromAzure set, into
 * ListPhotoToUpdate. In news mode the caption is hidden and delete does nothing, and each handler
 * logs exceptions through Logger instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Services;
using CalbeVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Carousel : ContentView
    {        
        /// <summary>
        /// Position of the shown photo in ListPhoto. The arrow handlers keep it between 0 and Count
        /// - 1, and SetImage ignores an index past the end.
        /// </summary>
        public int _indexPhoto { get; set; }        
        /// <summary>
        /// OnDeleteTapped replaces this with SliderPhotoView.ListPhoto, and
        /// OnDescriptionTextChanged assigns it back there, so both views can end up holding the
        /// same list object.
        /// </summary>
        public List<PhotoVideo> ListPhoto { get; set; }
        /// <summary>
        /// Pending caption edits for remote photos. Each FileDescription.Filename matches a
        /// PhotoVideo.Image, and SetImage shows this caption ahead of the photo's own Description.
        /// </summary>
        public List<FileDescription> ListPhotoToUpdate { get; set; }
        /// <summary>
        /// Optional parent view. When it is null, OnDeleteTapped does nothing and caption edits
        /// stay in this control's lists.
        /// </summary>
        public SliderPhotoView SliderPhotoView { get; set; }
        /// <summary>
        /// Optional. When set, it decides whether the caption entry is enabled and receives the
        /// modified flag after caption edits.
        /// </summary>
        public MainPage MainPage { get; set; }        
        /// <summary>
        /// Set only by the list constructor. It hides the caption entry, turns delete into a no-op
        /// and stops caption writes.
        /// </summary>
        bool isFromNews = false;        
        /// <summary>
        /// Set to true when SetImage queues an update and cleared when that update runs on the main
        /// thread.
        /// </summary>
        bool isImagePending = false;

        public Carousel()
        {
            InitializeComponent();
            _indexPhoto = 0;
            ListPhoto = new List<PhotoVideo>();
            ListPhotoToUpdate = new List<FileDescription>();
            // The icons are embedded resources, so the resource names must match the assembly's
            // resource paths.
            imageDelete.Source = ImageSource.FromResource("EltaNia.Images.trash.png");            
            imageArrowLeft.Source = ImageSource.FromResource("EltaNia.Images.arrow-left_blk.png");
            imageArrowRight.Source = ImageSource.FromResource("EltaNia.Images.arrow-right_blk.png");
            entryDescription.Placeholder = "Descrizione";            
            imagePhoto.LoadingPlaceholder = "loading.png";
            imagePhoto.ErrorPlaceholder = "error.png";
            imagePhoto.LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest;                        
            imagePhoto.FadeAnimationEnabled = false;
            // Loaded images stay in the cache for only 10 seconds.
            imagePhoto.CacheDuration = TimeSpan.FromSeconds(10);
            imagePhoto.LoadingDelay = 0;
            imagePhoto.BitmapOptimizations = true;            
            imagePhoto.DownsampleToViewSize = true;
            // A failed load is retried up to 10 times, 500 ms apart, which adds up to about 5
            // seconds of retry delay.
            imagePhoto.RetryCount = 10;
            imagePhoto.RetryDelay = 500;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the icons and image options are set first.
        /// The lists are stored as references, so caption edits are written into the caller's
        /// ListPhotoToUpdate.
        /// </summary>
        public Carousel(List<PhotoVideo> listPhoto,SliderPhotoView sliderPhotoView,List<FileDescription> listPhotoToUpdate, bool isFromNews = false): this()
        {
            try
            {
                ListPhoto = listPhoto;
                ListPhotoToUpdate = listPhotoToUpdate;
                SliderPhotoView = sliderPhotoView;
                this.isFromNews = isFromNews;
                 if(isFromNews)
                    entryDescription.IsVisible = false;
                
                // With an empty list, no image is loaded and IsVisible is not changed here.
                if (ListPhoto.Count == 0)                
                    return;                
                _indexPhoto = 0;
                SetImage();
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so the control is still created, possibly without an
                // image.
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "Carousel(List<string> listPhoto)", string.Empty, ex.ToString(), string.Empty, 
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Shows ListPhoto[_indexPhoto] and sets the delete icon, caption, enabled state and arrow
        /// visibility to match it. It is called by the constructor, the arrow handlers and delete.
        /// </summary>
        public void SetImage()
        {
            try
            {
                // The UI work is queued through Task.Run and then marshalled back to the main
                // thread, so SetImage returns before the image changes. Exceptions thrown inside
                // that work are not caught by the surrounding try. Until it runs, the entry still
                // shows the caption of the photo before.
                isImagePending = true;
                Task.Run(() =>
                {                
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            // This is cleared before the entry text is replaced, so any caption
                            // write after this point is counted against the new photo.
                            isImagePending = false;
                            // The list can shrink between the call and this callback. If it does,
                            // the old state stays on screen and the flag is still cleared.
                            if (_indexPhoto >= ListPhoto.Count)
                                return;                                                
                            imagePhoto.Source = null;                            
                            PhotoVideo ph = (ListPhoto.ElementAtOrDefault(_indexPhoto) ?? new PhotoVideo());
                            // The delete icon is hidden for online photos. OnDeleteTapped itself
                            // checks IsFromAzure, not IsOnline.
                            if (ph.IsOnline)                                                        
                                imageDelete.IsVisible = false;                            
                            else
                                imageDelete.IsVisible = true;
                                                        
                            // For remote photos, Image holds an absolute URI string, and otherwise
                            // a local file path. A string that is not a valid absolute URI makes
                            // new Uri throw here.
                            if (ph.IsFromAzure)                             
                                imagePhoto.Source = ImageSource.FromUri(new Uri(ph.Image));
                            else                            
                                imagePhoto.Source = ImageSource.FromFile(ph.Image);                            

                            if (!isFromNews)
                            {
                                // A pending edit takes priority. For example, if ListPhotoToUpdate
                                // holds an entry for this Image with caption "A" and the photo's
                                // own Description is "B", the entry shows "A".
                                if (ListPhotoToUpdate.Any(x => x.Filename.Equals(ph.Image)))
                                    entryDescription.Text = (ListPhotoToUpdate.Where(x => x.Filename.Equals(ph.Image)).FirstOrDefault() ?? new FileDescription()).Description;
                                else
                                    entryDescription.Text = ph.Description;
                                // The entry is enabled when there is no MainPage, when MainPage is
                                // not editing, or when its components are enabled. UpdateEnabled
                                // applies the same rule.
                                entryDescription.IsEnabled = (MainPage != null) ? !MainPage.IsEditing || MainPage.IsComponentsEnabled : true;
                            }
                            else
                            {
                                entryDescription.IsVisible = false;
                            }

                            // With three photos, index 0 hides the left arrow, index 2 hides the
                            // right arrow, and index 1 shows both. With a single photo, both
                            // arrows are hidden.
                            if (_indexPhoto == 0)                            
                                imageArrowLeft.IsVisible = false;                            
                            else                            
                                imageArrowLeft.IsVisible = true;
                            

                            if (_indexPhoto >= ListPhoto.Count - 1)                            
                                imageArrowRight.IsVisible = false;
                            else                            
                                imageArrowRight.IsVisible = true;
                            // Makes the view visible again after OnDeleteTapped has hidden it on
                            // an empty list.
                            IsVisible = true;                            
                        });
                });
            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "SetImage", string.Empty, ex.ToString(), string.Empty, 
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Deletes the shown local photo from the SliderPhotoView lists, matching by Image in
        /// ListPhoto and by FilePath in ListPhotoToAdd. Only the first match in each list is
        /// removed.
        /// </summary>
        void OnDeleteTapped(object sender, EventArgs e)
        {
            try
            {
                var photo = (ListPhoto.ElementAtOrDefault(_indexPhoto) ?? new PhotoVideo());

                // Remote photos and news carousels cannot be deleted here.
                if (photo.IsFromAzure || isFromNews)                
                    return;                

                if (SliderPhotoView != null)
                {
                    if (SliderPhotoView.ListPhoto.Any(x => x.Image.Equals(photo.Image)))                    
                        SliderPhotoView.ListPhoto.Remove(SliderPhotoView.ListPhoto.Where(x => x.Image.Equals(photo.Image)).First());   
                    
                    if (SliderPhotoView.ListPhotoToAdd.Any(x => x.FilePath.Equals(photo.Image)))                    
                        SliderPhotoView.ListPhotoToAdd.Remove(SliderPhotoView.ListPhotoToAdd.Where(x => x.FilePath.Equals(photo.Image)).First());
                    // Switches to the slider's list, so the removal also shows up in this
                    // carousel.
                    ListPhoto = SliderPhotoView.ListPhoto;                    
                    
                    // Stops any load still in progress so the deleted image does not appear.
                    imagePhoto.Cancel();                    
                    imagePhoto.Source = null;
                    if (SliderPhotoView != null)
                        SliderPhotoView.RefreshCounter();
                    // When the last photo is deleted, the whole control is hidden.
                    if (ListPhoto.Count == 0)
                    {
                        IsVisible = false;                        
                        return;
                    }
                    // After a delete, display restarts from the first photo rather than moving to
                    // the next one.
                    _indexPhoto = 0;
                    SetImage();
                }
            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "OnDeleteTapped", string.Empty, ex.ToString(), string.Empty, 
                    (Session.User ?? new UserClient()).Username, 
                    Session.DeviceInfo, string.Empty));
            }

        }

        /// <summary>
        /// Recomputes the caption entry's enabled state with the same rule as SetImage, for when
        /// MainPage's editing state changes.
        /// </summary>
        internal void UpdateEnabled()
        {
            try
            {
                if (MainPage != null)
                    entryDescription.IsEnabled = !MainPage.IsEditing || MainPage.IsComponentsEnabled;
                else
                    entryDescription.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "UpdateEnabled", 
                    string.Empty, 
                    ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, 
                    Session.DeviceInfo, 
                    string.Empty));
            }
        }


        /// <summary>
        /// Goes back one photo. The current caption is saved first so it is stored against the
        /// photo it was typed for. That save is skipped while an update is still pending.
        /// </summary>
        void OnLeftTapped(object sender, EventArgs e)
        {
            try
            {
                if (_indexPhoto > 0)
                {
                    OnDescriptionTextChanged(null, null);
                    _indexPhoto--;
                    SetImage();
                }

            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "OnLeftTapped", string.Empty, ex.ToString(), string.Empty, 
                    (Session.User ?? new UserClient()).Username, 
                    Session.DeviceInfo, string.Empty));
            }
        }

        void OnRightTapped(object sender, EventArgs e)
        {
            try
            {
                // This condition is the same as _indexPhoto < Count - 1. With three photos, index
                // 1 moves to 2, and at index 2 nothing happens.
                if (_indexPhoto + 1 <= ListPhoto.Count - 1)
                {
                    OnDescriptionTextChanged(null,null);
                    _indexPhoto++;
                    SetImage();
                }
            }
            catch (System.Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "OnRightTapped", string.Empty, ex.ToString(), string.Empty,
                     (Session.User ?? new UserClient()).Username,
                     Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Writes the entry text into the current photo's caption and passes it on to the slider
        /// and the pending-update lists, then sets MainPage's modified label.
        /// </summary>
        void OnDescriptionTextChanged(object sender, TextChangedEventArgs e)
        {
           try
           {
                // This also runs with null arguments when navigating, so it must read the text
                // from the entry rather than from the event args. If ListPhoto is empty, the
                // indexer throws and the exception is only logged. A news carousel has no caption
                // entry, so it changes no description, and a caption left from the photo before is
                // not written to the photo now selected.
                if (isFromNews || isImagePending)
                    return;
                // The caption is stored on the PhotoVideo object itself, so every list holding
                // that same object sees the change.
                ListPhoto[_indexPhoto].Description = entryDescription.Text;
                if (SliderPhotoView != null)
                {
                    SliderPhotoView.ListPhoto = ListPhoto;
                    // Copies the caption onto every ListPhotoToAdd entry whose FilePath matches
                    // the current Image. All other entries keep their own description.
                    SliderPhotoView.ListPhotoToAdd.ForEach(x => x.Description = x.FilePath.Equals(ListPhoto[_indexPhoto].Image) ? entryDescription.Text : x.Description);
                }
                if (ListPhoto[_indexPhoto].IsFromAzure)
                {
                    // Updates or adds the edit. If an entry for this Image already exists, only
                    // the first match gets the new text; otherwise a new FileDescription is added.
                    if (ListPhotoToUpdate.Any(x => x.Filename.Equals(ListPhoto[_indexPhoto].Image)))
                        ListPhotoToUpdate.Where(x => x.Filename.Equals(ListPhoto[_indexPhoto].Image)).FirstOrDefault().Description = entryDescription.Text;
                    else
                    {
                        ListPhotoToUpdate.Add(new FileDescription(ListPhoto[_indexPhoto].Image, entryDescription.Text));
                    }
                    if (SliderPhotoView != null)
                        SliderPhotoView.ListPhotoToUpdate = ListPhotoToUpdate;                    
                }
                // Every call that passes the guard reaches this line, including the saves made by
                // the arrow handlers.
                if (MainPage != null)                
                    MainPage.SetLabelModifiedVisiblity(true);               
           }
           catch (System.Exception ex)
           {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "OnDescriptionTextChanged", string.Empty, ex.ToString(), string.Empty, 
                    (Session.User ?? new UserClient()).Username,
                    Session.DeviceInfo, string.Empty));
           }
        }

        /// <summary>
        /// Scrolls the enclosing scrollParent to vertical offset 600 with animation. An exception
        /// from the awaited scroll is caught by this try.
        /// </summary>
        async void OnDescriptionFocused(object sender, FocusEventArgs e)
        {
            try
            {
                await scrollParent.ScrollToAsync(0, 600, true);
            }
            catch (Exception ex)
            {
                    Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", 
                    "OnDescriptionFocused", 
                    string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, 
                    Session.DeviceInfo, 
                    string.Empty));
            }
        }

        /// <summary>
        /// Sets the caption entry's enabled state directly, with disabled as the default. A later
        /// SetImage or UpdateEnabled call recomputes it from MainPage and replaces this value.
        /// </summary>
        public void EnableDisableComponent(bool enable = false)
        {
            try
            {
                entryDescription.IsEnabled = enable;                                
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "Carousel", "EnableDisableComponent", 
                    string.Empty, 
                    ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, 
                    Session.DeviceInfo, 
                    string.Empty));
            }
        }

    }
}
