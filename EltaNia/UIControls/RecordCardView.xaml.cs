/*
 * Displays one ObjectDetail record as a tappable card and raises one of three events with that
 * record when the card, its calendar image or its delete image is tapped. The parameterless
 * constructor builds the UI, loads two embedded images and attaches a tap recognizer to the whole
 * card. The item constructor chains to it, then swaps in the given record and binds the view to
 * itself. Exceptions in the constructor and handlers are logged with the session's username
 * instead of being rethrown.
 */
using EltaNia.Services;
using CalbeVo;
using System;
using System.Diagnostics.CodeAnalysis;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls {

    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class RecordCardView : ContentView {

        // Event

        public delegate void OnRecordTappedDelegate(ObjectDetail item);
        /// <summary>
        /// Each event passes the current Record at the moment of the tap.
        /// </summary>
        public event OnRecordTappedDelegate CalendarTapped;
        public event OnRecordTappedDelegate DeleteTapped;
        public event OnRecordTappedDelegate RecordTapped;

        // Properties

        public ObjectDetail Record { get; set; }
        public Color BackgroundBlue { get; set; } = Color.FromHex("#4b7af2");
        public Color BackgroundRed { get; set; } = Color.FromHex("#ff4747");

        public RecordCardView() {
            InitializeComponent();

            // Starts as an empty record, so a view built without an item still passes a non-null
            // object to handlers.
            Record = new ObjectDetail();

            imageCalendar.Source = ImageSource.FromResource("EltaNia.Images.calendar_blue.png");
            imageDelete.Source = ImageSource.FromResource("EltaNia.Images.error_record.png");

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += RecordTapped_Tapped;
            GestureRecognizers.Add(tapGestureRecognizer);

        }

        public RecordCardView(ObjectDetail item) : this() {
            try {
                Record = item;
                // Record has no change notification, so the binding context is set only after
                // Record is assigned, letting bindings read the item.
                BindingContext = this;
            }
            catch (Exception ex) {
                // Session.User may be null, so an empty UserClient stands in to supply the
                // username.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(RecordCardView), "RecordCardView(ObjectDetail item)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private void RecordTapped_Tapped(object sender, EventArgs e) {
            try {
                // If no handler is subscribed, Invoke throws and the exception is logged here
                // instead.
                RecordTapped.Invoke(Record);
            }
            catch (Exception ex) {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(RecordCardView), "RecordTapped_Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private void OnCalendarTapped(object sender, EventArgs e) {
            try {
                CalendarTapped.Invoke(Record);
            }
            catch (Exception ex) {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(RecordCardView), "OnCalendarTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private void OnDeleteTapped(object sender, EventArgs e) {
            try {
                DeleteTapped.Invoke(Record);
            }
            catch (Exception ex) {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(RecordCardView), "OnDeleteTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

    }

}
