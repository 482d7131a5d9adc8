using System.ComponentModel;

namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// Which priority a page takes by default: the command's or the destination's.
    /// </summary>
    public enum DefaultPriorityMode
    {
        Command,
        Destination,
    }

    /// <summary>
    /// A time-out in seconds; saved as its number.
    /// </summary>
    public enum TimeOut
    {
        [Description("None")] None = 0,
        [Description("10 seconds")] Seconds10 = 10,
        [Description("30 seconds")] Seconds30 = 30,
        [Description("1 minute")] Minutes1 = 60,
        [Description("5 minutes")] Minutes5 = 300,
        [Description("10 minutes")] Minutes10 = 600,
    }

    /// <summary>
    /// How often a failed page is tried again; saved as its number.
    /// </summary>
    public enum RetryCount
    {
        [Description("None")] None = 0,
        [Description("1")] One = 1,
        [Description("2")] Two = 2,
        [Description("3")] Three = 3,
    }

    /// <summary>
    /// A pause in seconds; saved as its number.
    /// </summary>
    public enum Pause
    {
        [Description("None")] None = 0,
        [Description("1 second")] Seconds1 = 1,
        [Description("2 seconds")] Seconds2 = 2,
        [Description("5 seconds")] Seconds5 = 5,
    }

    /// <summary>
    /// The longest recorded message in seconds; saved as its number.
    /// </summary>
    public enum MaxMessageLength
    {
        [Description("60 seconds")] MessageLength60Seconds = 60,
        [Description("120 seconds")] MessageLength120Seconds = 120,
    }

    /// <summary>
    /// The button a page station reverts to; the number is the button's, so it can be compared
    /// with the station's button count.
    /// </summary>
    public enum RevertOptions
    {
        [Description("Button A")] ButtonA = 1,
        [Description("Button B")] ButtonB,
        [Description("Button C")] ButtonC,
        [Description("Button D")] ButtonD,
        [Description("Button E")] ButtonE,
        [Description("Button F")] ButtonF,
        [Description("Button G")] ButtonG,
        [Description("Button H")] ButtonH,
        [Description("Button I")] ButtonI,
        [Description("Button J")] ButtonJ,
        [Description("Button K")] ButtonK,
        [Description("Button L")] ButtonL,
        [Description("Button M")] ButtonM,
        [Description("Button N")] ButtonN,
        [Description("Button O")] ButtonO,
        [Description("Button P")] ButtonP,
    }
}

namespace TALDEZA.TaldeTro.Commands
{
    public enum QueueingMode
    {
        [Description("Auto")] Auto,
        [Description("Queued")] Queued,
        [Description("Live")] Live,
    }

    public enum MessageMode
    {
        Queued,
        Looped,
    }

    /// <summary>
    /// What an aux route does to background music; the text adds "ing" to the name.
    /// </summary>
    public enum BgmEffect
    {
        Mute,
        Duck,
    }

    public enum BoolValues
    {
        Off,
        On,
        Toggle,
    }

    public enum CommandTypes
    {
        [Description("Paging Message")] PagingMessage,
        [Description("Paging Request")] PagingRequest,
        [Description("Snapshot")] Snapshot,
        [Description("Control")] Control,
    }
}

namespace TALDEZA.TaldeTro.ExternalControls
{
    public enum ExternalControlType
    {
        Value,
        String,
        Trigger,
        Boolean,
        Integer,
    }
}

namespace TALDEZA.TaldeTro.Scheduling
{
    public enum Recurrence
    {
        Once,
        Daily,
        Weekly,
        Monthly,
    }

    public enum RecurrenceEnd
    {
        Never,
        [Description("On")] Until,
        [Description("After")] AfterN,
    }

    public enum RecurrenceMonth
    {
        [Description("On the day of the month")] DayOfMonth,
        [Description("On the weekday of the start")] DayOfWeek,
    }
}

namespace TALDEZA.TaldeTro.Snmp
{
    public enum Access
    {
        [Description("Read Only")] ReadOnly,
        [Description("Read Write")] ReadWrite,
    }

    public enum V3SecurityLevel
    {
        [Description("No Auth, No Priv")] NoAuthNoPriv,
        [Description("Auth, No Priv")] AuthNoPriv,
        [Description("Auth, Priv")] AuthPriv,
    }

    public enum V3AuthProtocol
    {
        MD5,
        SHA,
    }

    public enum V3Encryption
    {
        DES,
        AES,
    }
}

namespace TALDEZA.TaldeTro.Camera
{
    public enum Resolution
    {
        [Description("None")] None,
        [Description("1920x1080")] Resolution1920x1080,
        [Description("1280x720")] Resolution1280x720,
        [Description("1024x576")] Resolution1024x576,
        [Description("640x360")] Resolution640x360,
        [Description("480x270")] Resolution480x270,
        [Description("320x180")] Resolution320x180,
    }

    public enum FrameRate
    {
        [Description("60 Hz")] Rate60Hz,
        [Description("50 Hz")] Rate50Hz,
    }
}

namespace TALDEZA.TaldeTro.Softphone
{
    public enum PhoneTransports
    {
        UDP,
        TCP,
        TLS,
    }
}

namespace TALDEZA.TaldeTro.Contacts
{
    public enum BookType
    {
        Local,
        LDAP,
    }
}
