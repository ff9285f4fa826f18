/*
 * Holds the data types that describe an app's content and the request bodies passed around with
 * it. AppContent gathers two PageList instances, a list of controls, a GDPR block, conditions and
 * custom fields. Its copy constructor builds a new graph by calling each member type's own copy
 * constructor, and GDPR, GDPRRecord, Condition, CommandedObjects and CustomField follow the same
 * pattern. The request classes are property bags. Those that create lists or nested objects in
 * their parameterless constructor start with those members non-null, and strings stay null unless
 * set. Value-taking constructors store list and object arguments as given, so the caller and the
 * new instance share them.
 */
using System;
using System.Collections.Generic;
 
namespace CalbeVo
{
    public class AppContent
    {
        /// <summary>
        /// Every collection and nested object starts empty and non-null, so a new instance can be
        /// filled with Add calls without null checks, and the other two constructors can rely on
        /// this state through this().
        /// </summary>
        public AppContent()
        {
            AppSmartphone = new PageList();
            AppTablet = new PageList();
            ListControls = new List<BaseUIObject>();
            GDPR = new GDPR();
            ListConditions = new List<Condition>();
            ListCustomFields = new List<CustomField>();
        }

        /// <summary>
        /// Runs this() first, so the three lists already exist and are owned by the new instance
        /// before the body adds to them. A null appContent, or a null list inside it, throws
        /// NullReferenceException when its members are read.
        /// </summary>
        public AppContent(AppContent appContent)
            : this()
        {
            // Calls the PageList constructor that takes a PageList, so the new instance holds a
            // new PageList object rather than the source's reference; how far that copy goes
            // depends on PageList.
            AppSmartphone = new PageList(appContent.AppSmartphone);
            AppTablet = new PageList(appContent.AppTablet);
            GDPR = new GDPR(appContent.GDPR);
            // Each element is passed to its type's copy constructor and added to this instance's
            // own list. Adding or removing items later on either AppContent leaves the other's
            // list unchanged.
            foreach (BaseUIObject item in appContent.ListControls)
            {
                ListControls.Add(new BaseUIObject(item));
            }
            foreach (Condition item in appContent.ListConditions)
            {
                ListConditions.Add(new Condition(item));
            }
            foreach (CustomField item in appContent.ListCustomFields)
            {
                ListCustomFields.Add(new CustomField(item));
            }
        }

        /// <summary>
        /// The empty defaults from this() are replaced by the arguments, which are stored by
        /// reference. Lists the caller changes afterwards change here too. A null argument leaves
        /// that property null despite the defaults.
        /// </summary>
        public AppContent(PageList appSmartphone, PageList appTablet, List<BaseUIObject> listControls, GDPR gDPR, List<Condition> listConditions, List<CustomField> listCustomFields)
            : this()
        {
			AppSmartphone = appSmartphone;
			AppTablet = appTablet;
			ListControls = listControls;
			GDPR = gDPR;
			ListConditions = listConditions;
			ListCustomFields = listCustomFields;
        }

		public PageList AppSmartphone { get; set; }
		public PageList AppTablet { get; set; }
		public List<BaseUIObject> ListControls { get; set; }
		public GDPR GDPR { get; set; }
        public List<Condition> ListConditions { get; set; }
        public List<CustomField> ListCustomFields { get; set; }
    }


	/// <summary>
	/// Groups GDPR records with a text and link pair; the parameterless constructor guarantees
	/// ListGdpr is non-null.
	/// </summary>
	public class GDPR
	{
		public GDPR()
		{
			ListGdpr = new List<GDPRRecord>();
		}

		/// <summary>
		/// The two strings can be assigned directly because strings are immutable. The records are
		/// rebuilt one by one through GDPRRecord's copy constructor, so the copy's list and items
		/// are separate from the source's.
		/// </summary>
		public GDPR(GDPR gDPR)
			: this()
		{
			this.TextUrlGdpr = gDPR.TextUrlGdpr;
			this.LinkUrlGdpr = gDPR.LinkUrlGdpr;
			this.ListGdpr = new List<GDPRRecord>();
			foreach (GDPRRecord item in gDPR.ListGdpr)
			{
				this.ListGdpr.Add(new GDPRRecord(item));
			}
		}

		/// <summary>
		/// Stores listGdpr as given, so a null argument replaces the empty list created by this().
		/// </summary>
		public GDPR(List<GDPRRecord> listGdpr, string textUrlGdpr, string linkUrlGdpr)
			: this()
		{
			ListGdpr = listGdpr;
			TextUrlGdpr = textUrlGdpr;
			LinkUrlGdpr = linkUrlGdpr;
		}

		public List<GDPRRecord> ListGdpr { get; set; }
		public string TextUrlGdpr { get; set; }
		public string LinkUrlGdpr { get; set; }
	}

	public class GDPRRecord
	{
		public GDPRRecord()
		{
		}

		/// <summary>
		/// Both members are a string and a bool, so this member-by-member copy gives an instance
		/// that shares nothing mutable with item.
		/// </summary>
		public GDPRRecord(GDPRRecord item)
			: this()
		{
			this.Text = item.Text;
			this.Mandatory = item.Mandatory;
		}

		public GDPRRecord(string text, bool mandatory)
			: this()
		{
			Text = text;
			Mandatory = mandatory;
		}

		public string Text { get; set; }
		public bool Mandatory { get; set; }
	}

	/// <summary>
	/// Links a Commander string and a Guid string to a list of CommandedObjects entries.
	/// </summary>
	public class Condition
	{
		/// <summary>
		/// Strings start as string.Empty rather than null, and the list starts empty, so a default
		/// Condition can be read or copied without null checks.
		/// </summary>
		public Condition()
		{
			Guid = string.Empty;
			Commander = string.Empty;
			CommandedObjects = new List<CommandedObjects>();
		}

		/// <summary>
		/// Strings are copied as is, and each CommandedObjects entry is copied through its own copy
		/// constructor into the list made by this(). For example, a source with two entries yields
		/// a copy with two new entries.
		/// </summary>
		public Condition(Condition obj)
			: this()
		{
			Guid = obj.Guid;
			Commander = obj.Commander;
			foreach (CommandedObjects item in obj.CommandedObjects)
			{
				CommandedObjects.Add(new CommandedObjects(item));
			}

		}

		/// <summary>
		/// Stores commandedObjects by reference; a null argument leaves CommandedObjects null.
		/// </summary>
		public Condition(string guid, string commander, List<CommandedObjects> commandedObjects)
			: this()
		{
			Guid = guid;
			Commander = commander;
			CommandedObjects = commandedObjects;
		}

		public string Guid { get; set; }
		public string Commander { get; set; }
		public List<CommandedObjects> CommandedObjects { get; set; }
	}

	public class CommandedObjects
	{
		/// <summary>
		/// Defaults are the empty string for the two strings and the None members of TypeRule and
		/// ActionType.
		/// </summary>
		public CommandedObjects()
		{
			Condition = string.Empty;
			Object = string.Empty;
			ConditionType = TypeRule.None;
			Action = ActionType.None;
		}

		/// <summary>
		/// Copies all four members one by one; the two strings are immutable, so no string state is
		/// shared with obj.
		/// </summary>
		public CommandedObjects(CommandedObjects obj)
			: this()
		{
			Object = obj.Object;
			ConditionType = obj.ConditionType;
			Action = obj.Action;
			Condition = obj.Condition;
		}

		public CommandedObjects(string @object, TypeRule conditionType, string condition, ActionType action)
			: this()
		{
			Object = @object;
			ConditionType = conditionType;
			Condition = condition;
			Action = action;
		}

		public string Object { get; set; } 
		public TypeRule ConditionType { get; set; }
		public string Condition { get; set; }
		public ActionType Action { get; set; }
	}

	public class CustomField
	{
		/// <summary>
		/// Type is not set here, so it keeps the default value of TypeUI.
		/// </summary>
		public CustomField()
		{
			Name = string.Empty;
			Value = string.Empty;
		}

		/// <summary>
		/// Value is an object reference and is assigned, not cloned. If it holds a mutable object,
		/// the copy and item share that object; strings and boxed values are unaffected.
		/// </summary>
		public CustomField(CustomField item)
			: this()
		{
			Name = item.Name;
			Type = item.Type;
			Value = item.Value;
		}

		public CustomField(string name, TypeUI type, object value)
			: this()
		{
			Name = name;
			Type = type;
			Value = value;
		}

		public string Name { get; set; }
		public TypeUI Type { get; set; }
		/// <summary>
		/// Typed as object, so it can hold any value. The default constructor puts an empty string
		/// here.
		/// </summary>
		public object Value { get; set; }
	}

	/// <summary>
	/// Login
	/// </summary>
	public class UserLoginRequest
	{
		public UserLoginRequest()
		{
		}

		/// <summary>
		/// Assigns the credentials as given, with no check for null or empty values. The two
		/// sibling classes below have the same shape.
		/// </summary>
		public UserLoginRequest(string username, string password)
		{
			Username = username;
			Password = password;
		}

		public string Username { get; set; }
		public string Password { get; set; }
	}

	public class DeveloperLoginRequest
	{
		public DeveloperLoginRequest()
		{
		}

		public DeveloperLoginRequest(string username, string password)
		{
			Username = username;
			Password = password;
		}

		public string Username { get; set; }
		public string Password { get; set; }
	}

	public class UserAppLoginRequest
	{
		public UserAppLoginRequest()
		{
		}

		public UserAppLoginRequest(string username, string password)
		{
			Username = username;
			Password = password;
		}

		public string Username { get; set; }
		public string Password { get; set; }
	}

	public class LoginWindowsAppRequest
	{
		public LoginWindowsAppRequest()
		{
		}

		/// <summary>
		/// Same as the other login requests, plus an AppCode sent with the credentials.
		/// </summary>
		public LoginWindowsAppRequest(string username, string password, string appcode)
		{
			Username = username;
			Password = password;
			AppCode = appcode;
		}

		public string Username { get; set; }
		public string Password { get; set; }
		public string AppCode { get; set; }
	}
	/// <summary>
	/// Create
	/// </summary>
	public class CreateAppRequest
	{
		/// <summary>
		/// Style starts as a new AppStyleColor so it is non-null by default. The other constructor
		/// overwrites it, so passing a null style leaves Style null.
		/// </summary>
		public CreateAppRequest()
		{
			Style = new AppStyleColor();
		}

		/// <summary>
		/// Calls this() before the assignments, so Style is first created by default and then
		/// replaced by the style argument.
		/// </summary>
		public CreateAppRequest(string userGuid, long companyId, bool isAdmin, string appContent, string description, AppStyleColor style, bool positionEnabled, bool photoEnabled, bool audioEnabled, bool isDemo, string name, bool addressBookEnabled, int configImageCompressionRate, int configImageResizeRate, string appCode, bool isGPSVisible)
			: this()
		{
			UserGuid = userGuid;
			CompanyId = companyId;
			IsAdmin = isAdmin;
			AppContent = appContent;
			Description = description;
			Style = style;
			PositionEnabled = positionEnabled;
			PhotoEnabled = photoEnabled;
			AudioEnabled = audioEnabled;
			IsDemo = isDemo;
			Name = name;
			AddressBookEnabled = addressBookEnabled;
			ConfigImageCompressionRate = configImageCompressionRate;
			ConfigImageResizeRate = configImageResizeRate;
			AppCode = appCode;
			IsGPSVisible = isGPSVisible;
		}

		public string UserGuid { get; set; }
		public long CompanyId { get; set; }
		public bool IsAdmin { get; set; }
		/// <summary>
		/// A string, not the AppContent class from this file. Inside this class the name refers to
		/// the property.
		/// </summary>
		public string AppContent { get; set; }
		public string Description { get; set; }
		public AppStyleColor Style { get; set; }
		public bool PositionEnabled { get; set; }
		public bool PhotoEnabled { get; set; }
		public bool AudioEnabled { get; set; }
		public bool IsDemo { get; set; }
		public string Name { get; set; }
		public bool AddressBookEnabled { get; set; }
		public int ConfigImageCompressionRate { get; set; }
		public int ConfigImageResizeRate { get; set; }
		public string AppCode { get; set; }
		public bool IsGPSVisible { get; set; }
	}

	public class ModifyAppRequest
	{
		/// <summary>
		/// Unlike CreateAppRequest, this constructor creates nothing, so Style is null until it is
		/// set.
		/// </summary>
		public ModifyAppRequest()
		{
		}

		/// <summary>
		/// The this() call does nothing beyond the empty parameterless constructor; each of the 22
		/// arguments is copied into the property of the matching name.
		/// </summary>
		public ModifyAppRequest(string appGuid, string userGuid, string content, string contentDev, string description, AppStyleColor style, bool positionEnabled, bool photoEnabled, bool audioEnabled, AppViewSave viewAllSave, string configuration, bool isDemo, bool addressBookEnabled, bool manualPosition, string appName, bool isGPSVisible, bool updateAppIcon, bool updateSaveIcon, bool updateCloseIcon, bool isWizardActivate, string listCustomActions, bool videoEnabled)
			: this()
		{
			AppGuid = appGuid;
			UserGuid = userGuid;
			Content = content;
			ContentDev = contentDev;
			Description = description;
			Style = style;
			PositionEnabled = positionEnabled;
			PhotoEnabled = photoEnabled;
			AudioEnabled = audioEnabled;
			ViewAllSave = viewAllSave;
			Configuration = configuration;
			IsDemo = isDemo;
			AddressBookEnabled = addressBookEnabled;
			ManualPosition = manualPosition;
			AppName = appName;
			IsGPSVisible = isGPSVisible;
			UpdateAppIcon = updateAppIcon;
			UpdateSaveIcon = updateSaveIcon;
			UpdateCloseIcon = updateCloseIcon;
			IsWizardActivate = isWizardActivate;
			ListCustomActions = listCustomActions;
			VideoEnabled = videoEnabled;
		}

		public string AppGuid { get; set; }
		public string UserGuid { get; set; }
		public string Content { get; set; }
		public string ContentDev { get; set; }
		public string Description { get; set; }
		public AppStyleColor Style { get; set; }
		public bool PositionEnabled { get; set; }
		public bool PhotoEnabled { get; set; }
		public bool AudioEnabled { get; set; }
		public AppViewSave ViewAllSave { get; set; }
		public string Configuration { get; set; }
		public bool IsDemo { get; set; }
		public bool AddressBookEnabled { get; set; }
		public bool ManualPosition { get; set; }
		public string AppName { get; set; }
		public bool IsGPSVisible { get; set; }
		public bool UpdateAppIcon { get; set; }
		public bool UpdateSaveIcon { get; set; }
		public bool UpdateCloseIcon { get; set; }
		public bool IsWizardActivate { get; set; }
		public string ListCustomActions { get; set; }
		public bool VideoEnabled { get; set; }
	}


	/// <summary>
	/// Save
	/// </summary>
	public class SaveContentRequest
	{
		/// <summary>
		/// The three lists start empty so items can be added without null checks; GDPR1 to GDPR3
		/// start false.
		/// </summary>
		public SaveContentRequest()
		{
			ListFileDesc = new List<FileDescription>();
			ListFileDescUpdate = new List<FileDescription>();
			ListGDPRDetail = new List<GDPRDetailObject>();
		}

		/// <summary>
		/// Lists are stored by reference, replacing the empty ones from this(); a null list
		/// argument leaves that list null.
		/// </summary>
		public SaveContentRequest(string appGuid, string appContent, string objectname, string rowkey, List<FileDescription> listFileDesc, List<FileDescription> listFileDescUpdate, bool gdpr1, bool gdpr2, bool gdpr3, List<GDPRDetailObject> listGDPRDetail)
			:this()
		{
			AppGuid = appGuid;
			AppContent = appContent;
            RowKey = rowkey;
			ListFileDesc = listFileDesc;
			ListFileDescUpdate = listFileDescUpdate;
			GDPR1 = gdpr1;
			GDPR2 = gdpr2;
			GDPR3 = gdpr3;
			ListGDPRDetail = listGDPRDetail;
		}

		public string AppGuid { get; set; }
		public string AppContent { get; set; }
		public string RowKey { get; set; }
		public List<FileDescription> ListFileDesc { get; set; }
		public List<FileDescription> ListFileDescUpdate { get; set; }
		public bool GDPR1 { get; set; }
		public bool GDPR2 { get; set; }
		public bool GDPR3 { get; set; }
		public List<GDPRDetailObject> ListGDPRDetail { get; set; }
		
	}

	public class GetAllUserAppContentRequest
	{
		/// <summary>
		/// Leaves PageNumber and PageSize at 0 and DateFrom and DateTo at default(DateTime), which
		/// is DateTime.MinValue, because the dates are not nullable.
		/// </summary>
		public GetAllUserAppContentRequest()
		{
		}

		public GetAllUserAppContentRequest(string appGuid, int pageNumber, int pageSize, bool filterDate, DateTime dateFrom, DateTime dateTo, string searchText)
		{
			AppGuid = appGuid;
			PageNumber = pageNumber;
			PageSize = pageSize;
			FilterDate = filterDate;
			DateFrom = dateFrom;
			DateTo = dateTo;
			SearchText = searchText;
		}

		public string AppGuid { get; set; }
		public int PageNumber { get; set; }
		public int PageSize { get; set; }
		public bool FilterDate { get; set; }
		/// <summary>
		/// Non-nullable, so "no date" can't be told apart from DateTime.MinValue.
		/// ExportExcelDataRequest uses DateTime? instead.
		/// </summary>
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		public string SearchText { get; set; }
	}

	public class DeleteUserAppSaveRequest
	{
		public DeleteUserAppSaveRequest()
		{
		}

		public DeleteUserAppSaveRequest(string appGuid, string rowKey)
		{
			AppGuid = appGuid;
			RowKey = rowKey;
		}

		public string AppGuid { get; set; }
		public string RowKey { get; set; }
	}

	public class ModifyUserAppSaveRequest
	{
		public ModifyUserAppSaveRequest()
		{
		}

		public ModifyUserAppSaveRequest(string appGuid, string userGuid, string objectName, string rowKey, string appContent)
		{
			AppGuid = appGuid;
			UserGuid = userGuid;
			ObjectName = objectName;
			RowKey = rowKey;
			AppContent = appContent;
		}

		public string AppGuid { get; set; }
		public string UserGuid { get; set; }
		public string ObjectName { get; set; }
		public string RowKey { get; set; }
		public string AppContent { get; set; }
	}

	/// <summary>
	/// Logs
	/// </summary>
	public class UpdateLogRequest
	{
		public UpdateLogRequest()
		{
		}
		/// <summary>
		/// Every member is a string, including Level, so no set of allowed values is enforced here.
		/// </summary>
		public UpdateLogRequest(string nameFunction, string message, string messageException, string section, string level, string username, string deviceInfo, string debugError)
			: this()
		{
			NameFunction = nameFunction;
			Message = message;
			MessageException = messageException;
			Section = section;
			Level = level;
			Username = username;
			DeviceInfo = deviceInfo;
			DebugError = debugError;
		}

		public string NameFunction { get; set; }
		public string Message { get; set; }
		public string MessageException { get; set; }
		public string Section { get; set; }
		public string Level { get; set; }
		public string Username { get; set; }
		public string DeviceInfo { get; set; }
		public string DebugError { get; set; }
	}

	/// <summary>
	/// Account
	/// </summary>
	public class CreateAccountRequest
	{
		/// <summary>
		/// Has no value-taking constructor; members are filled one by one after construction.
		/// RoleId defaults to 0 and the flags to false.
		/// </summary>
		public CreateAccountRequest()
		{
		}

		public string Email { get; set; }
		public string Password { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		public long RoleId { get; set; }
		public bool IsDemo { get; set; }
		public bool IsPrivate { get; set; }
		public string CompanyVAT { get; set; }
		public bool FromApp { get; set; }
	}
	
	public class RecoveryPasswordRequest
	{
		public RecoveryPasswordRequest()
		{
		}

		public string Email { get; set; }
	}

	public class ResetPasswordRequest
	{
		public ResetPasswordRequest()
		{
		}

		public string Guid { get; set; }
		public string Password { get; set; }
	}

	public class ModifyPasswordRequest
	{
		public ModifyPasswordRequest()
		{
		}	
		public string OldPassword { get; set; }		
		public string NewPassword { get; set; }
	}
	
	public class UpdateActiveUserRequest
	{
		public UpdateActiveUserRequest()
		{
		}		

		public string UserGuid { get; set; }
		public bool IsActive { get; set; }		
	}
	
	public class UpdateActiveAccountEmailRequest
	{
		public UpdateActiveAccountEmailRequest()
		{
		}

		public string UserGuid { get; set; }
		public bool IsActive { get; set; }
		public string Password { get; set; }
		public string ConfirmPassword { get; set; }
	}

	public class ModifyConfigAppRequest
	{
		/// <summary>
		/// Configuration starts as a new AppConfiguration. MaxDaysModify and MaxDaysVisible start
		/// at 0, and the UnitMeasure strings start null.
		/// </summary>
		public ModifyConfigAppRequest()
		{
			Configuration = new AppConfiguration();
		}


		public bool PositionEnabled { get; set; }
		public bool PhotoEnabled { get; set; }
		public bool AudioEnabled { get; set; }
		public AppViewSave ViewAllSave { get; set; }
		public AppConfiguration Configuration { get; set; }
		public string AppGuid { get; set; }
		public bool LiveMode { get; set; }
		public bool ManualPosition { get; set; }
		public int MaxDaysModify { get; set; }
		public bool AddressBookEnabled { get; set; }
		public bool IsGPSVisible { get; set; }
		public string UnitMeasureModify { get; set; }
		public int MaxDaysVisible { get; set; }
		public bool OpenEditing { get; set; }
		public string UnitMeasureVisible { get; set; }
		public bool VideoEnabled { get; set; }
	}

	/// <summary>
	/// Carries DictionaryAppCustomValues entries, which identify users by long ids.
	/// UpdateAppCustomValues below uses entries with string external codes and also adds
	/// ProfilingEnabled and UserGuid.
	/// </summary>
	public class UpdateAppCustomValuesFrontendRequest
	{
		public UpdateAppCustomValuesFrontendRequest()
		{
			DictionaryValues = new List<DictionaryAppCustomValues>();
		}

		public string ElementKey { get; set; }
		public string Description { get; set; }
		public List<DictionaryAppCustomValues> DictionaryValues { get; set; }
		public bool Append { get; set; }
		public string ReferencedKey { get; set; }
	}

	public class UpdateAppCustomValues
	{
		public UpdateAppCustomValues()
		{
			DictionaryValues = new List<DictionaryAppCustomValuesExternalCode>();
		}

		public string ElementKey { get; set; }
		public string Description { get; set; }
		public List<DictionaryAppCustomValuesExternalCode> DictionaryValues { get; set; }
		public bool Append { get; set; }
		public string ReferencedKey { get; set; }
		public bool ProfilingEnabled { get; set; }
		public string UserGuid { get; set; }
	}

	public class DictionaryAppCustomValues
	{
		/// <summary>
		/// Key is declared as object but starts as string.Empty, so a default entry holds a string
		/// key. The list of user ids starts empty.
		/// </summary>
		public DictionaryAppCustomValues()
		{
			ReferencedKey = string.Empty;
			Key = string.Empty;
			Value = string.Empty;
			ListUserId = new List<long>();
		}

		/// <summary>
		/// Stores listUserId by reference, so a null argument leaves ListUserId null.
		/// </summary>
		public DictionaryAppCustomValues(object key, string value, string referencedKey, List<long> listUserId)
			: this()
		{
			Key = key;
			Value = value;
			ReferencedKey = referencedKey;
			ListUserId = listUserId;
		}

		public object Key { get; set; }
		public string Value { get; set; }
		public string ReferencedKey { get; set; }
		public List<long> ListUserId { get; set; }
	}

	public class DictionaryAppCustomValuesExternalCode
	{
		/// <summary>
		/// Same defaults as DictionaryAppCustomValues, but users are listed as strings, and it has
		/// no value-taking constructor.
		/// </summary>
		public DictionaryAppCustomValuesExternalCode()
		{
			ReferencedKey = string.Empty;
			Key = string.Empty;
			Value = string.Empty;
			ListUserExternalCode = new List<string>();
		}

		public object Key { get; set; }
		public string Value { get; set; }
		public string ReferencedKey { get; set; }
		public List<string> ListUserExternalCode { get; set; }
	}


	public class SendPushNotificationRequest
	{
		/// <summary>
		/// ListUserToNotify starts empty, and ToAll starts false, alongside the list.
		/// </summary>
		public SendPushNotificationRequest()
		{
			ListUserToNotify = new List<UserToNotify>();
		}

		public string Title { get; set; }
		public string Message { get; set; }
		public string AppGuid { get; set; }
		public long AppId { get; set; }
		public bool ToAll { get; set; }
		public List<UserToNotify> ListUserToNotify { get; set; }
	}

	/// <summary>
	/// Holds three ways of naming a user: a guid string, a username and a numeric id. The id
	/// defaults to 0.
	/// </summary>
	public class UserToNotify
	{
		public UserToNotify()
		{
		}

		public string UserGuid { get; set; }
		public string Username { get; set; }
		public long UserId { get; set; }
	}

	public class ExportExcelDataRequest
	{
		/// <summary>
		/// Assigning null only restates the default for DateTime?. Unlike
		/// GetAllUserAppContentRequest, an unset date stays distinguishable from any real date.
		/// </summary>
		public ExportExcelDataRequest()
		{
			DateFrom = null;
			DateTo = null;
		}

		public string AppGuid { get; set; }
		public DateTime? DateFrom { get; set; }
		public DateTime? DateTo { get; set; }
		public bool FilterDate { get; set; }
		public string SearchText { get; set; }
		public string StateCode { get; set; }
		public bool AllState { get; set; }
	}

	public class RegisterAccountRequest
	{
		public RegisterAccountRequest()
		{
		}

		public string Email { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		public bool IsPrivate { get; set; }
		public string CompanyVAT { get; set; }
		public string CompanyName { get; set; }
		public bool CompanyExist { get; set; }

		public bool IsFromApp { get; set; }
		public long RoleId { get; set; }

		public string UserGuid { get; set; }

		public bool Newsletter { get; set; }

		public string Phone { get; set; }
		public string RegisteredOffice { get; set; }
		public string Website { get; set; }
	}

	public class RegisterAccountFrontendRequest
	{
		public RegisterAccountFrontendRequest()
		{
		}

		public string Email { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		public long RoleId { get; set; }
	}

    public class RegisterUserDeveloperAccountRequest
    {
        public RegisterUserDeveloperAccountRequest()
        {
        }

        public string Email { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public bool IsDeveloper { get; set; }
        public string SoftwareHouseCode { get; set; }
        public string CompanyVAT { get; set; }
    }

    public class GetUsersAppNotificationRequest
	{
		public GetUsersAppNotificationRequest()
		{
		}

		public string AppGuid { get; set; }
	}

	public class AssociateUsersAppRequest
	{
		public AssociateUsersAppRequest()
		{
		}

		public string AppCode { get; set; }
	}

	public class ActivateUserAppRelationRequest
	{
		public ActivateUserAppRelationRequest()
		{
		}

		public string RelationGuid { get; set; }
		public bool IsActive { get; set; }
	}

	public class SendMailToSupportRequest
	{
		public SendMailToSupportRequest()
		{
		}

		public string Body { get; set; }
		public string Email { get; set; }
		public string Telephone { get; set; }
		public string Object { get; set; }
		public string UserGuid { get; set; }
		public bool IsFromApp { get; set; }
	}

	public class GetUserExtensionsRequest
	{
		public GetUserExtensionsRequest()
		{
		}

		public GetUserExtensionsRequest(string username)
		{
			Username = username;
		}

		public string Username { get; set; }
	}

	/// <summary>
	/// Users log
	/// </summary>
	public class SendUserLogRequest
	{
		public SendUserLogRequest()
		{
		}

		/// <summary>
		/// UserGuid is not a parameter, so it stays null unless set afterwards.
		/// </summary>
		public SendUserLogRequest(long userid, string typology)
		{
			UserId = userid;
			Typology = typology;
		}

		public long UserId { get; set; }
		public string UserGuid { get; set; }
		public string Typology { get; set; }
	}

	public class DeleteAppRequest
	{
		public DeleteAppRequest()
		{
		}

		public string AppGuid { get; set; }
		public string AppCode { get; set; }
	}

	public class GetInfoContentRequest
	{
		public GetInfoContentRequest()
		{
		}

		/// <summary>
		/// pageSize comes before pageNumber in the parameters, and both are int, so swapped
		/// arguments still compile. For example, passing 20 then 1 gives PageSize 20 and PageNumber
		/// 1.
		/// </summary>
		public GetInfoContentRequest(long appId, string appGuid, int pageSize, int pageNumber, InfoContentState state, DateTime dateFrom, DateTime dateTo, string searchText)
		{
			AppId = appId;
			AppGuid = appGuid;
			PageSize = pageSize;
			PageNumber = pageNumber;
			State = state;
			DateFrom = dateFrom;
			DateTo = dateTo;
			SearchText = searchText;
		}

		public long AppId { get; set; }
		public string AppGuid { get; set; }
		public int PageSize { get; set; }
		public int PageNumber { get; set; }
		public InfoContentState State { get; set; }
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		public string SearchText { get; set; }
	}

	public class UpdateReadInfoContentUserRequest
	{
		public UpdateReadInfoContentUserRequest()
		{
		}

		public long ContentId { get; set; }
		public string AppGuid { get; set; }
	}

	public class UpdateNewsLabelRequest
	{
		public UpdateNewsLabelRequest()
		{
		}

		public string AppGuid { get; set; }
		public string NewsLabel { get; set; }
	}

	public class SummaryInfoContentFrontendRequest
	{
		public SummaryInfoContentFrontendRequest()
		{
		}

		public string AppGuid { get; set; }
		public int PageSize { get; set; }
		public int PageNumber { get; set; }
	}
	public class InsertInfoContentRequest
	{
		/// <summary>
		/// ScheduledTime starts null, and the file list starts empty so descriptions can be added
		/// directly.
		/// </summary>
		public InsertInfoContentRequest()
		{
			ScheduledTime = null;
			ListFileDesc = new List<FileDescription>();
		}

		public string Title { get; set; }
		public string Text { get; set; }
		public string AppGuid { get; set; }
		public bool Visible { get; set; }
		public DateTime? ScheduledTime { get; set; }
		public bool DateDeferred { get; set; }
		public List<FileDescription> ListFileDesc { get; set; }
	}

	/// <summary>
	/// The filename and description pair used in the file lists of the save and info-content
	/// requests; the parameterless constructor leaves both null.
	/// </summary>
	public class FileDescription
	{
		public FileDescription()
		{
		}

		public FileDescription(string filename, string description)
		{
			Filename = filename;
			Description = description;
		}

		public string Filename { get; set; }
		public string Description { get; set; }
	}
	public class UpdateInfoContentRequest
	{
		/// <summary>
		/// ScheduledTime starts null and all four lists start empty, so a default instance can be
		/// filled with Add calls.
		/// </summary>
		public UpdateInfoContentRequest()
		{
			ScheduledTime = null;
			ListFileDesc = new List<FileDescription>();
			ListAudio = new List<UriObject>();
			ListImage = new List<UriObject>();
			ListOtherFile = new List<UriObject>();
		}

		public string ContentGuid { get; set; }
		public string Title { get; set; }
		public string Text { get; set; }
		public bool Visible { get; set; }
		public DateTime? ScheduledTime { get; set; }
		public string AppGuid { get; set; }
		public bool DateDeferred { get; set; }
		public List<FileDescription> ListFileDesc { get; set; }
		public List<UriObject> ListAudio { get; set; }
		public List<UriObject> ListImage { get; set; }
		public List<UriObject> ListOtherFile { get; set; }
	}
}
