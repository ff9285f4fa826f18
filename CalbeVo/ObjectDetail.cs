/*
 * Holds one record with its image, audio and video lists, offline bookkeeping, notification count,
 * GDPR flags and state. The copy constructor builds new lists and new items from another instance.
 * The all-values constructor stores the lists it is given as they are, so the caller and this
 * instance share them. Both chain to the parameterless constructor, which first gives every list
 * and Object a starting value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalbeVo
{
    public class ObjectDetail
    {
        /// <summary>
        /// Each list starts empty and Object starts as a new SavedObject, so a fresh instance has
        /// no null list until a setter or the all-values constructor assigns one.
        /// </summary>
        public ObjectDetail()
        {
            Object = new SavedObject();
            ListImages = new List<UriObject>();
            ListVideo = new List<UriObject>();
            ListAudio = new List<UriObject>();
            ListPhotoToUpdate = new List<FileDescription>();
            ListVideoToUpdate = new List<FileDescription>();
            ListGDPRDetail = new List<GDPRDetailObject>();
        }
        /// <summary>
        /// The call to this() runs first, so every list exists before Add is called. Each media
        /// item is rebuilt from Uri, Timestamp, Description and IsOnline, each file from Filename
        /// and Description, and each GDPR entry from its five values. Changing the copy's lists or
        /// items therefore leaves obj's lists untouched. A null obj, or a null list on obj, throws
        /// a NullReferenceException.
        /// </summary>
        public ObjectDetail(ObjectDetail obj) : this()
        {
            RowKey = obj.RowKey;
            Object = new SavedObject(obj.Object);
            foreach (var item in obj.ListImages)
            {
                ListImages.Add(new UriObject(item.Uri, item.Timestamp, item.Description, item.IsOnline));
            }
            foreach (var item in obj.ListAudio)
            {
                ListAudio.Add(new UriObject(item.Uri, item.Timestamp, item.Description, item.IsOnline));
            }
            foreach (var item in obj.ListVideo)
            {
                ListVideo.Add(new UriObject(item.Uri, item.Timestamp, item.Description, item.IsOnline));
            }
            TextColor = obj.TextColor;
            IsOffline = obj.IsOffline;
            IdRecordOffline = obj.IdRecordOffline;
            CanModify = obj.CanModify;
            CountNotification = obj.CountNotification;
            Timestamp = obj.Timestamp;
            foreach (var item in obj.ListPhotoToUpdate)
            {
                ListPhotoToUpdate.Add(new FileDescription(item.Filename, item.Description));
            }
            foreach (var item in obj.ListVideoToUpdate)
            {
                ListVideoToUpdate.Add(new FileDescription(item.Filename, item.Description));
            }

            GDPR1 = obj.GDPR1;
            GDPR2 = obj.GDPR2;
            GDPR3 = obj.GDPR3;
            StateId = obj.StateId;
            StateDescription = obj.StateDescription;

            foreach (var item in obj.ListGDPRDetail)
            {
                ListGDPRDetail.Add(new GDPRDetailObject(item.Name, item.Text, item.Value, item.Ip, item.Timestamp));
            }
        }

        /// <summary>
        /// After this() creates the empty lists, each list is replaced by its argument. A null
        /// argument leaves that property null, and later changes to a passed list show up here.
        /// </summary>
        public ObjectDetail(string rowKey, SavedObject @object, List<UriObject> listImages, string textColor, bool isoffline, int idrecordoffline, List<UriObject> listAudio, List<UriObject> listVideo, bool canModify, int countNotification, DateTime timestamp, List<FileDescription> listPhotoToUpdate, List<FileDescription> listVideoToUpdate, bool gdpr1, bool gdpr2, bool gdpr3, List<GDPRDetailObject> listGDPRDetail, string stateId, string stateDescription) : this()
        {
            RowKey = rowKey;
            Object = @object;
            ListImages = listImages;
            TextColor = textColor;
            IsOffline = isoffline;
            IdRecordOffline = idrecordoffline;
            ListAudio = listAudio;
            ListVideo = listVideo;
            CanModify = canModify;
            CountNotification = countNotification;
            Timestamp = timestamp;
            ListPhotoToUpdate = listPhotoToUpdate;
            ListVideoToUpdate = listVideoToUpdate;
            GDPR1 = gdpr1;
            GDPR2 = gdpr2;
            GDPR3 = gdpr3;
            ListGDPRDetail = listGDPRDetail;
            StateId = stateId;
            StateDescription = stateDescription;
        }

        public string RowKey { get; set; }
        public SavedObject Object { get; set; }
        public List<UriObject> ListImages { get; set; }
        public List<UriObject> ListAudio { get; set; }

        public List<UriObject> ListVideo { get; set; }
        public string TextColor { get; set; }
        public bool IsOffline { get; set; }
        public int IdRecordOffline { get; set; }
        public bool CanModify { get; set; }
        public int CountNotification { get; set; }
        /// <summary>
        /// True only for counts above zero: 3 gives true, while 0 or -1 gives false.
        /// </summary>
        public bool ExistsCountNotification
        {
            get
            {
                if (CountNotification > 0)
                    return true;
                else
                    return false;
            }
        }
        public DateTime Timestamp { get; set; }


        /// <summary>
        /// The conversion runs on each read. ToLocalTime treats a Timestamp whose Kind is
        /// Unspecified as UTC and converts it, and returns a Local value unchanged.
        /// </summary>
        public DateTime TimestampLocal
        {
            get { return Timestamp.ToLocalTime(); }
        }

        /// <summary>
        /// These lists hold file names with descriptions rather than UriObject entries, and the
        /// copy constructor rebuilds them item by item.
        /// </summary>
        public List<FileDescription> ListPhotoToUpdate { get; set; }
        public List<FileDescription> ListVideoToUpdate { get; set; }

        /// <summary>
        /// Both constructors copy these three flags as plain values, apart from the entries in
        /// ListGDPRDetail.
        /// </summary>
        public bool GDPR1 { get; set; }
        public bool GDPR2 { get; set; }
        public bool GDPR3 { get; set; }

        public List<GDPRDetailObject> ListGDPRDetail { get; set; }

        /// <summary>
        /// Both constructors copy the state fields as string references.
        /// </summary>
        public string StateId { get; set; }
        public string StateDescription { get; set; }
    }
}
