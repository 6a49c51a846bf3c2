/*
 * Loads the user's preset file and a secondary preset set shipped beside the application, sets up
 * the application extender and converter settings, and writes optional test and extra-debug log
 * files. LoadPresets copies the shipped preset file into the roaming folder if it is missing, and
 * recovers once from a corrupt copy by moving it aside and reloading. The logging methods are
 * static and reach settings through the shared this_ instance, so they only work after this_
 * refers to a Main. GetCpuUsage reads the static counter that InitCpuCounter creates, so
 * InitCpuCounter must run first.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using defs = AlnoZa.AppFxApi.Defs;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Builds the shared counter for this process's instance, named after the process, in the
        /// "Process" category. The first NextValue call is made here so that failing to reach the
        /// counter is logged now instead of throwing later.
        /// </summary>
        private static void InitCpuCounter()
        {
            cpuCounter = new PerformanceCounter();

            cpuCounter.CategoryName = "Process";
            cpuCounter.CounterName = "Thread Count";
            cpuCounter.InstanceName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

            try
            {
                cpuCounter.NextValue();
            }
            catch ( Exception e )
            {
                Log.Debug( StringTable.Get( 5404 ) + e.ToString() );
            }
        }


        private static int GetCpuUsage()
        {
            // Divides the raw counter reading by the logical processor count and truncates, e.g.
            // 50 on 8 processors gives 6.25, returned as 6.
            float l = cpuCounter.NextValue() / Environment.ProcessorCount;
            return (int)l;
        }

        protected override bool LoadPresets()
        {
            bool isLoaded;

            if ( Log.IsDebugEnabled )
                Log.Debug( "Loading presets");

            // The base loading runs first, and both collections below are replaced on every call,
            // including the recursive recovery call.
            base.LoadPresets();

            isLoaded = false;

            presetCollection = new PresetCollection();
            presetCollection2 = new PresetCollection();

            // The working copy lives under the roaming path, and the pristine copy lives under the
            // application path with the same relative name.
            string sFilePath = GetProfileXmlFileName();
            string sFileName = appRoamingPath + StringTable.Get( 4706 ) + sFilePath;
            string sFileNameRes = propman[defs.PN.AppPath.ToString()] + sFilePath;

            // The shipped file is copied only when the user has none. A failed copy is logged, and
            // loading is still tried so that the failure surfaces in the catch below.
            if ( !File.Exists( sFileName ) )
            {
                try
                {
                    File.Copy( sFileNameRes, sFileName );
                }
                catch
                {
                    if ( Log.IsErrorEnabled )
                        Log.Error( "Failed to copy '" + sFileNameRes + "' to '" + sFileName + "'" );

                    isLoaded = false;
                }
            }

            try
            {
                presetCollection.Load( sFileName );
                isLoaded = true;
            }
            catch
            {
                // The presetRecoveryTried flag limits this recovery to one attempt, so a second load
                // failure cannot recurse into LoadPresets again.
                if ( !presetRecoveryTried )
                {
                    presetRecoveryTried = true;

                    // The backup name keeps the original directory, base name and extension with
                    // extra text added between them, and AppendIndexToFileName is applied before
                    // the move.
                    string sBackupFileName = Path.GetDirectoryName( sFileName ) + StringTable.Get( 4770 ) + Path.GetFileNameWithoutExtension( sFileName ) + StringTable.Get( 4776 ) + Path.GetExtension( sFileName );
                    sBackupFileName = FileUtils.AppendIndexToFileName( sBackupFileName );

                    try
                    {
                        // A failed move is ignored. The file then stays in place, the recursive
                        // load fails again, and because presetRecoveryTried is set it returns
                        // false. After a successful move the recursive call finds no file and
                        // copies the shipped one again.
                        File.Move( sFileName, sBackupFileName );
                    }
                    catch
                    {
                    }

                    // The recursive call reloads both collections, and its result becomes this
                    // call's result. The secondary load below then runs once more and can still
                    // turn it false.
                    isLoaded = LoadPresets();		// just better to avoid such code...
                }
                else
                {
                    // Without a recovery attempt the load is reported as failed.
                    isLoaded = false;
                }
            }

            // The secondary presets are read straight from the application folder using the
            // profile's base name plus a suffix. A failure here reports the whole load as failed
            // even when the main file loaded.
            sFileNameRes = propman[defs.PN.AppPath.ToString()] + Path.GetFileNameWithoutExtension( GetProfileXmlFileName() ) + StringTable.Get( 4808 );

            try
            {
                presetCollection2.Load( sFileNameRes );
            }
            catch
            {
                if ( Log.IsErrorEnabled )
                    Log.Error( "LoadPresets: can't load file " + sFileNameRes );

                isLoaded = false;
            }

            if ( Log.IsDebugEnabled )
                Log.Debug( StringTable.Get( 4856 ) );

            return isLoaded;
        }

        private void InitExtender()
        {
            if ( Log.IsDebugEnabled )
                Log.Debug( StringTable.Get( 4890 ) );

            // The counts are read before the defaults that use them are registered, and both
            // before the extender is looked up, so it and InitProperties see the stored values.
            LoadSettings();
            SaveSettings();

            // When no extender is registered, a DummyExtender stands in, so the Init and DoAction
            // calls below never see null.
            appExtender = propman.GetCodeObject( "AppExtender" ) as IAppExtender;

            if ( appExtender != null )
                Log.Debug( "LoadPresets done within extender" );
            else
                appExtender = new DummyExtender();

            // Properties and converter settings are applied before the extender is initialised, so
            // Init receives a provider that already holds them.
            InitProperties();
            ApplyConverterSettings();

            appExtender.Init( Log, this, locMgr, GetProvider(), propman, appRegKey );

            // The form is modified only after Init, and it receives the freshly loaded main preset
            // collection.
            appExtender.DoAction( defs.ACT.ModifyForm, this, presetCollection, null, null );

            if ( Log.IsDebugEnabled )
                Log.Debug( StringTable.Get( 5016 ) );
        }

        /// <summary>
        /// Copies provider settings into MediaConverter's static fields, turning the acceleration
        /// flag into 1 or 0.
        /// </summary>
        private void ApplyConverterSettings()
        {
            AlnoZa.VideoUtils.MediaConverter.convPriority = GetProvider().getInt( PropertyNames.ConversionPriority.ToString() );
            AlnoZa.VideoUtils.MediaConverter.acceleratorActivated = GetProvider().getBool( defs.PN.AccelerateEncoding.ToString() ) ? 1 : 0;
        }

        /// <summary>
        /// Writes only when the extra-debug setting is non-zero and the level is positive. The text
        /// is appended as given with no newline added, and write errors are swallowed.
        /// </summary>
        public static void WriteExtraDebugLog( string sIn, int nLogLevel = 1 )
        {
            if ( (this_ as Main).GetProvider().get<int>( PropertyNames.EnableExtraDebugLogs.ToString(), 0 ) == 0 )
                return;

            if ( nLogLevel <= 0 )
                return;

            try
            {
                File.AppendAllText( s_sExtraDebugFileName, sIn );
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Sorts each failed checked sub-item into one failure kind. No stream definitions counts
        /// as detection, a ConversionId of zero or less counts as downloading, and anything else
        /// counts as conversion. The loop stops early once all three kinds are seen.
        /// </summary>
        private static string BuildItemSummary( object e )
        {
            bool detectionFailed = false;
            bool downloadingFailed = false;
            bool conversionFailed = false;

            foreach ( DliItem dli in ( ( (DliItem)e ).UserData as DliItemInfo ).CheckedSubItems )
            {
                DliItemInfo itemInfo = dli.UserData as DliItemInfo;

                if ( dli.State == DliItem.ItemState.Failed )
                {
                    if ( itemInfo.StreamDefs == null || itemInfo.StreamDefs.Count == 0 )
                        detectionFailed = true;
                    else if ( itemInfo.ConversionId <= 0 )
                        downloadingFailed = true;
                    else
                        conversionFailed = true;
                }

                if ( detectionFailed && downloadingFailed && conversionFailed )
                    break;
            }

            // Each flag picks a success or failure string. The download part depends on the flag
            // only under AutoDownload, and the conversion part only when AutoDownload and
            // ConversionNeeded are both on; otherwise a fixed string is used.
            string str = String.Format( StringTable.Get( 5066 ),
                                             detectionFailed ? StringTable.Get( 5106 ) : StringTable.Get( 5100 ),
                                             CommandLineHelper.AutoDownload
                                                ? ( downloadingFailed ? StringTable.Get( 5124 ) : StringTable.Get( 5118 ) )
                                                : StringTable.Get( 5112 ),
                                             ( CommandLineHelper.AutoDownload && (this_ as Main).GetProvider().getBool( PropertyNames.ConversionNeeded.ToString() ) )
                                                ? ( conversionFailed ? StringTable.Get( 5142 ) : StringTable.Get( 5136 ) )
                                                : StringTable.Get( 5130 )
                                            );

            return str;
        }

        /// <summary>
        /// Appends the text unchanged when test logs are enabled. A write failure goes to the debug
        /// log instead of the caller.
        /// </summary>
        public static void WriteTestLog( string str )
        {
            if ( (this_ as Main).GetProvider().get<int>( PropertyNames.EnableTestLogs.ToString(), 0 ) == 0 )
                return;

            try
            {
                File.AppendAllText( s_sTestLogFileName, str );
            }
            catch ( Exception e )
            {
                Log.Debug( e.ToString() );
            }
        }

        public static void WriteTestLog( DliItem it, TestResult res, bool removeSuccessfull = true )
        {
            if ( (this_ as Main).GetProvider().get<int>( PropertyNames.EnableTestLogs.ToString(), 0 ) == 0 )
                return;

            // The header carries the URL and the two preset indices, and a fixed string replaces
            // any index of zero or less.
            string str = String.Format( StringTable.Get( 5148 ),
                                        it.Url,
                                        CommandLineHelper.PresetDIndex > 0 ? CommandLineHelper.PresetDIndex.ToString() : StringTable.Get( 5182 ),
                                        CommandLineHelper.PresetCIndex > 0 ? CommandLineHelper.PresetCIndex.ToString() : StringTable.Get( 5188 ) );

            // Only a multi-item entry with an Unknown result gets the per-stage summary. A single
            // item with Unknown adds no result text.
            if ( it.IsMultiItem && res == TestResult.Unknown )
            {
                str += BuildItemSummary( it );
            }
            else
            {
                switch ( res )
                {
                case TestResult.DownloadingSuccess: str += "DownloadingSuccess";
                    break;
                case TestResult.ConversionSuccess: str += "ConversionSuccess";
                    break;
                case TestResult.ConversionFailed: str += "ConversionFailed";
                    break;
                case TestResult.DownloadingFailed: str += "DownloadingFailed";
                    break;
                case TestResult.DetectionSuccess: str += "DetectionSuccess";
                    break;
                case TestResult.DetectionFailed: str += "DetectionFailed";
                    break;

                default:
                    break;
                }
            }

            // The marker is "0" when URL removal is off or the item belongs to a playlist;
            // otherwise it is "+" or "-" according to removeSuccessfull.
            str += ( !CommandLineHelper.RemoveUrlAfterProcessing || (it.UserData as DliItemInfo).BelongsToPlaylist ) ? "0" : removeSuccessfull ? "+" : "-";
            str += StringTable.Get( 5344 );

            try
            {
                File.AppendAllText( s_sTestLogFileName, str );
            }
            catch ( Exception e )
            {
                Log.Debug( e.ToString() );
            }
        }

        /// <summary>
        /// Writes a '#'-separated line when the extra-debug setting is above zero. Items without a
        /// DliItemInfo are skipped, and RetryCount increments only for lines actually formatted.
        /// </summary>
        public static void WriteExtraDebugLog( DliItem it )
        {
            if ( (this_ as Main).GetProvider().get<int>( PropertyNames.EnableExtraDebugLogs.ToString(), 0 ) > 0 )
            {
                try
                {
                    // Paged memory is reported in KiB, e.g. 52,428,800 bytes becomes 51200.
                    long mem = Process.GetCurrentProcess().PagedMemorySize64 / 1024;
                    string stateStr = GetCpuUsage() + StringTable.Get( 5472 );

                    DliItemInfo itemInfo = it.UserData as DliItemInfo;

                    if ( itemInfo != null )
                    {
                        int psec = it.Duration;

                        // A missing selected format counts as size 0. The size is written in KiB,
                        // so 2,097,152 bytes gives 2048.
                        long sz = (long)( itemInfo.GetSelectedFormat() != null ? itemInfo.GetSelectedFormat().Size : 0 );

                        ulong SzBytes = (ulong)( sz );

                        string str = String.Format(
                                                           "#{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}#{8}",
                                                        (++RetryCount),
                                                        itemInfo.StartDownloadTime,
                                                        (int)itemInfo.DownloadTime.TotalSeconds,
                                                        (int)itemInfo.ConversionTime.TotalSeconds,
                                                        psec,
                                                        SzBytes / 1024,
                                                        mem,
                                                        stateStr,
                                                        StringTable.Get( 5580 ) + ( it.Title ?? "Unknown" ),
                                                        "url='" + it.Url + "'"
                                                     );

                        File.AppendAllText( s_sExtraDebugFileName, str );
                    }
                }
                catch ( Exception e )
                {
                    Log.Debug( "#DBG WriteDownloadUsageCounterLog exception " + e.ToString() );
                }
            }
        }

        public static void WriteExtraDebugLogDBG( string sFirstLine, DliItem it = null )
        {
            // Needs the extra-debug setting at 2 or more, a higher threshold than the other
            // writers. It then passes the text at level 1 and the item to the two writers above.
            if ( ( this_ as Main ).GetProvider().get<int>( PropertyNames.EnableExtraDebugLogs.ToString(), 0 ) <= 1 )
                return;

            if ( !String.IsNullOrEmpty( sFirstLine ) )
                WriteExtraDebugLog( sFirstLine, 1 );

            if ( it != null )
            {
                WriteExtraDebugLog( it );
            }
        }
    }
}
