using Newtonsoft.Json;
using System;

namespace CalbeVo
{
    /// <summary>
    /// Tipo di push notification
    /// </summary>
    public enum PushNotificationType
    {
        /// <summary>
        /// Device specifico
        /// </summary>
        SingleDevice,
        /// <summary>
        /// Device di un topic
        /// </summary>
        Topic
    }

    /// <summary>
    /// Tipi di utenza
    /// </summary>
    public enum UserVisibility
    {
        /// <summary>
        /// Public is 0, so an unset visibility reads as Public.
        /// </summary>
        Public,
        Private,
        PUBLIC = Public,
        PRIVATE = Private
    }

    /// <summary>
    /// Property utile in campo utente per capire se l'utenza ha sti consensi attivi
    /// </summary>
    public enum UserDataTransmissionType
    {
        /// <summary>
        /// Trasmissione dati sempre attiva
        /// </summary>
        Always,

        /// <summary>
        /// Trasmissione dati solo col wifi
        /// </summary>
        WiFiOnly,

        /// <summary>
        /// Trasmissiona dati manuale: lascio la gestione all'utente a fine lavori roba
        /// </summary>
        Manual,
        ALWAYS = Always,
        ONLY_WIFI = WiFiOnly,
        WifiOnly = WiFiOnly,
        MANUAL = Manual
    }

    /// <summary>
    /// Visibilità del bytearray sulla tabella dati storage dell'appsettings
    /// </summary>
    public enum AppViewSave
    {
        /// <summary>
        /// Proprietario del record
        /// </summary>
        Owner,

        /// <summary>
        /// Possibilità di scrittura come utente privato esterno all'azienda
        /// </summary>
        ReadAndWrite,

        /// <summary>
        /// Lettura del contenuto ma impossibilità di scrittura (modifica del record)
        /// </summary>
        Read
    }

    /// <summary>
    /// Di base gli oggetti vengono presi dall'appsettings
    /// </summary>
    public enum StateAction
    {   
        /// <summary>
        /// Edit is 0 and so is the default.
        /// </summary>
        Edit,
        Readonly
    }

    /// <summary>
    /// Tutti i tipi di oggetti visuali che possono esserci
    /// </summary>
    public enum TypeUI
    {
        /// <summary>
        /// The numbers follow declaration order, so new entries go at the end to keep stored values
        /// meaning the same thing.
        /// </summary>
        Number,
        Text,
        Date,
        DropdownList,
        Image,
        Picker,
        Switch,
        Slider,
        Editor,
        Time,
        Label,
        Button,
        LabelHTML,
        CustomPicker,
        Scanner,
        Shortcut,
        SecureEntry,
        File_Signature,
        File_Photo,
        File_Capture,
        CheckBox,
        ToggleButton,
        Filter,
        ImageBase64,
        Camera,
        AppVersion,
        Action,
        Entry = Text,
        DatePicker = Date,
        ListView = DropdownList,
        TimePicker = Time,
        HtmlLabel = LabelHTML
    }

    /// <summary>
    /// Da non confondere con gli enum di actiontype ma fa parte di gruppi di azioni se mancano cose da fare
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// None is 0, so an unset action does nothing.
        /// </summary>
        None,
        Visible,        
        Enabled,
        Mandatory,
        Undefined = None,
        Show = Visible,
        hidden = Visible,
        ReadOnly = Enabled
    }

    /// <summary>
    /// Tale ENUM è utile alle regole per lavorare con diversi tipi
    /// </summary>
    public enum TypeExpression
    {
        /// <summary>
        /// Declaration order sets the numbers; reordering changes what stored rules mean.
        /// </summary>
        Sum,
        Sub,
        Mul,
        Div,
        Sqrt,
        Avg,
        Min,
        Max,
        Concat,
        Lower,
        Upper
    }

    /// <summary>
    /// TypeRule: regole da gestire sul range
    /// 
    /// Per ogni regola (di base vedi Expression) TOP WIDTH e LEFT sono i valori di ritorno
    /// su cui possono essere applicate delle regole
    /// </summary>
    public enum TypeRule
    {
        /// <summary>
        /// None is 0, so a rule with no type set applies no check.
        /// </summary>
        None,
        /// <summary>
        /// Control UI non vuoto
        /// </summary>
        NotEmpty,

        /// <summary>
        /// Uguaglianza tra control Expression Result e control rule
        /// </summary>
        Equals,

        GreaterThan,

        LowerThan,

        GreaterThanOrEquals,

        LowerThanOrEquals,

        /// <summary>
        /// Between and BetweenOrEquals take two bounds; the OrEquals form counts the bounds as
        /// inside.
        /// </summary>
        Between,

        BetweenOrEquals,

        NotBetween,

        Undefined = None,
        Filled = NotEmpty,
        IsRequired = NotEmpty,
        Higher = GreaterThan,
        Major = GreaterThan,
        Less = LowerThan,
        Minor = LowerThan,
        HigherOrEqual = GreaterThanOrEquals,
        MajorOrEquals = GreaterThanOrEquals,
        LessOrEqutal = LowerThanOrEquals,
        MinorOrEquals = LowerThanOrEquals
    }

    /// <summary>
    /// Stati di visibilità di una Card: tutti, scritti oppure da scrivere
    /// </summary>
    public enum InfoContentState
    {
        /// <summary>
        /// All is 0 and is the default filter.
        /// </summary>
        All,
        Read,
        ToRead,
        TUTTE = All,
        None = All,
        Readed = Read,
        NotReaded = ToRead,
        Active = ToRead
    }

    /// <summary>
    /// Tipi di shortcut
    /// </summary>
    public enum ShortcutType
    {
        /// <summary>
        /// Order sets the stored numbers, so add new shortcuts at the end.
        /// </summary>
        Save,
        Cancel,
        Position,
        Photo,
        Audio,
        Video
    }

    /// <summary>
    /// Elemento primario dell'AppContent
    /// </summary>
    public enum EnumPrimaryObject
    {
        /// <summary>
        /// Single is 0, so an unset primary element reads as Single.
        /// </summary>
        Single,
        Multi,
        Custom,
        Formatted,
        Concatenation = Multi,
        CIF = Custom
    }

    /// <summary>
    /// Per dei tipi di azioni (x eventuale navigation)
    /// </summary>
    public enum CustomActionType
    {
        /// <summary>
        /// None is 0, so the default performs no navigation.
        /// </summary>
        None,
        NewRecord,
        OpenRecord,
        GoToPage,
        GoToComponent,
        New = NewRecord,
        Edit = OpenRecord
    }

    /// <summary>
    /// Tipi per l'allineamento sulla pagina
    /// </summary>
    public enum AlignElement
    {
        /// <summary>
        /// Left is 0 and is the default alignment.
        /// </summary>
        Left,
        Center,
        Right,
        Fill,
        LeftAndExpand,
        CenterAndExpand,
        RightAndExpand,
        FillAndExpand
    }

    /// <summary>
    /// Possibili tipi di appsettings nell'invio dei dati (cillato su TopEdit): Kube per quando l'app non
    /// deve lavorare agent to cloud ma direttamente agent to agent
    /// </summary>
    public enum AppSettingsSendData
    {
        /// <summary>
        /// Cloud is 0 and is the default send mode.
        /// </summary>
        Cloud,
        RemoteEndpoint,
        Kube
    }
}
