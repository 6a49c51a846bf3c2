namespace AlnoZa.AppFxApi
{
    /// <summary>The names of the program's common settings and of the actions a plug-in takes.</summary>
    public static class Defs
    {
        /// <summary>Property names: settings in the PropsProvider, and values a plug-in answers.</summary>
        public enum PN
        {
            AccelerateEncoding, AddArtwork, AppId, AppPath, AppTitle, AppTitleWithVersion, AutoCompleteTags,
            AutoNumberTracks, AutoPasteUrl, AutoStart, Cancel, Category, CheckForUpdatesIndex,
            CheckTranscoderAvailability, CheckUpdateResult, CreateITunesPlaylist, CreateM3UPlaylist, DefaultComment,
            DesiredVideoQuality, DontShowSubscriptionExpiredMsg, EnableM3UOption, EnableSounds, ExpiryDate,
            ForbidAccelerateEncodingOption, ForbidITunesOption, FormSize, IncludeDownloadDate, IncludeOriginalFileName,
            IncludeUploadDate, IsActivated, LastCategoryIndex, LastPresetIndex, LogLevel, Logger, NamePostfix,
            NamePrefix, OutputFolder, Preset, ProgramTerminatedUnexpectedly, ProxyAddress, ProxyPassword, ProxyPort,
            ProxyUserName, RecentlyActivated, SaveOriginalFiles, SeparatorIndex, ShutDown, SystemProxyAddress,
            SystemProxyPassword, SystemProxyPort, SystemProxyUserName, TagsEditingEnabled, TranscoderAvailability,
            TranscoderAvailableType, UserName, UserPassword, WriteCurrentYearToTags
        }

        /// <summary>Property names shared with the engine's network settings.</summary>
        public enum CommonPN
        {
            CookiePolicy, UseCookies, UseProxy
        }

        /// <summary>Actions the program asks of its plug-in (IAppExtender.DoAction).</summary>
        public enum ACT
        {
            Configure, CurPresetChanged, DefaultSettings, Description, Id, ModifyForm,
            OnAllItemsComplete, OnCultureChanged, OnMainAction, OnPresetChanged, OnShown, PersistPresets,
            PrefsMatchModeChanged, Reload, SaveSettings, ShowMatchingAccount,
            SortCategoriesByRelevance, ToggleMatchAccount, UnloadSettings, UpdateSize,
            // One action under two names: the plug-in's names for the program's ModifyForm and OnPresetChanged.
            LoadSettings = ModifyForm, PresetCollectionChanged = OnPresetChanged
        }
    }
}
