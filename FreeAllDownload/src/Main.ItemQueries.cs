/*
 * Looks up entries of the download list by id or conversion id, including sub-items inside
 * multi-item entries, and derives totals from that list: the active items, an estimated output
 * size from the selected preset's bitrates, and an overall progress weighted by duration. Every
 * lookup walks downloadList.Items and reads the DliItemInfo kept in each item's UserData.
 * GetTotalProgress calls SumSelectedDuration first, so each item's duration becomes its share of
 * the total before it is multiplied by that item's progress. The logging helpers return at once
 * unless debug logging is enabled.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

using Microsoft.Win32;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.TroubleShooter;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.AdsHelper;
using System.Collections;

using DownloadHelpers;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool TryFindItemById( ulong conversionId, out DliItem fndItem )
        {
            if ( Log.IsDebugEnabled )
            {
                // GetFrame(1) is the method that called this one; the check above means the stack
                // trace is built only when debug output is on.
                Log.Debug( String.Format( @"called by {0}", new StackTrace( ) . GetFrame( 1 ) . GetMethod( ) ) );
            }
            fndItem = null;

            DliItem tmpItem;
            foreach ( DliItem item in downloadList . Items )
            {
                // Each item's UserData must hold a DliItemInfo. The argument is compared with Id,
                // not ConversionId, and the first match ends the scan, so later items with the
                // same Id are never reached.
                if ( ( item . UserData as DliItemInfo ) . Id == conversionId )
                {
                    tmpItem = item;
                    fndItem = tmpItem;
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool TryFindItemByConversion( ulong conversionId, out DliItem foundItem, out DliItem subitem )
        {
            subitem = null;
            foundItem = null;

            foreach ( DliItem item in downloadList . Items )
            {
                DliItemInfo diInfo = item . UserData as DliItemInfo;
                if ( diInfo != null )
                {
                    DliItemInfo subDiInfo;
                    // For a multi-item, only its sub-items' ConversionId values are compared; the
                    // parent's own ConversionId is not checked.
                    if ( item . IsMultiItem && diInfo . SubItems != null )
                    {
                        foreach ( DliItem subItem in diInfo . SubItems )
                        {
                            subDiInfo = subItem . UserData as DliItemInfo;
                            if ( subDiInfo . ConversionId == conversionId )
                            {
                                subitem = subItem;
                                foundItem = item;
                                // This break leaves only the inner sub-item loop, so the outer
                                // scan goes on and a later match replaces foundItem (and subitem,
                                // if that match is also a sub-item).
                                break;
                            }
                        }
                    }
                    else
                    {
                        if ( diInfo . ConversionId == conversionId )
                        {
                            foundItem = item;
                            // Here the break leaves the outer loop, so a single-item match ends
                            // the search.
                            break;
                        }
                    }
                }
            }
            // On success, subitem is non-null only when the match came from a multi-item's
            // sub-items.
            return ( foundItem != null );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool TryFindItemByIdInList( ulong itemId, out DliItem fndItem )
        {
            fndItem = null;

            DliItem tmpItem;
            foreach ( DliItem item in downloadList . Items )
            {
                // Same search as TryFindItemById, without the debug trace of the caller.
                if ( ( item . UserData as DliItemInfo ) . Id == itemId )
                {
                    tmpItem = item;
                    fndItem = tmpItem;
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool TryFindSubItem( ulong conversionId, ulong itemId, out DliItem foundItem, out DliItem subitem )
        {
            subitem = null;
            foundItem = null;
            foreach ( DliItem item in downloadList . Items )
            {
                // The first argument is compared with the top-level Id.
                if ( ( item . UserData as DliItemInfo ) . Id == conversionId )
                {
                    foundItem = item;
                    // Sub-items are searched only for multi-items and only when itemId is above
                    // zero; with itemId 0 the parent is returned and subitem stays null.
                    if ( foundItem . IsMultiItem && itemId > 0 )
                    {
                        // find subimtem by id
                        foreach ( DliItem item1 in ( foundItem . UserData as DliItemInfo ) . SubItems )
                        {
                            if ( ( item1 . UserData as DliItemInfo ) . Id == itemId )
                            {
                                subitem = item1;
                                break;
                            }
                        }
                    }
                    // Returns true once the parent matches, even when no sub-item did, so callers
                    // must test subitem separately.
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IList<DliItem> GetActiveItems( )
        {
            IList<DliItem> lstRes = new List<DliItem>( );

            foreach ( DliItem item in downloadList . Items )
            {
                // Every state except Failed, Cancelled and Opening counts as active.
                if ( item . State != DliItem . ItemState . Failed && item . State != DliItem . ItemState . Cancelled && item . State != DliItem . ItemState . Opening )
                {
                    lstRes . Add( item );
                }
            }
            return lstRes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        float EstimateTotalSizeMb( )
        {
            // With no preset selected there are no bitrates to work from, so the estimate is 0.
            if ( GetSelectedPreset( ) == null )
            {
                return 0;
            }
            double totalSizeMb = 0;
            double totalDuration = 0;

            foreach ( DliItem item in GetActiveItems( ) )
            {
                totalDuration += item . Duration;
            }

            int audioBitrate = GetSelectedPreset( ) . AudioBitrate;

            int videoBitrate = GetSelectedPreset( ) . VideoBitrate;

            // The result is in Kb; dividing by 1024 below gives Mb.
            totalSizeMb = GetEstimatedSize( totalDuration, audioBitrate, videoBitrate );

            // Convert Kb to Mb
            return (float)(totalSizeMb / ( 1024 ));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetEstimatedSize( double commonDuration, int audioBitrate, int videoBitrate )
        {
            // Example: 60 s at audio 128 and video 1000 Kbit/s gives 60 × (16 + 1 + 125 + 1) =
            // 8580 Kb, about 8.38 Mb after the division in EstimateTotalSizeMb.
            double estimatedSize = 0;

            // estimated_filesize[Kb] = (audio_bitrate[Kbits/sec]/8 + 1 + video_bitrate[Kbits/sec]/8 + 1) * duration[sec]
            // +1 - for container overhead
            // +1 - to be sure that allocated disk volume will be enougth
            estimatedSize = commonDuration * ( audioBitrate / 8.0 + 1 + videoBitrate / 8.0 + 1 );

            return estimatedSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LogItemInfo( string caption, DliItem fileItem )
        {
            if ( !Log.IsDebugEnabled )
            {
                return;
            }

            var sb = new StringBuilder( );
            // The caption goes on its own line, above either the not-found text or the item
            // banner.
            sb. AppendFormat( "{0}\n", caption );
            if ( fileItem == null )
            {
                sb. Append( "Item not found" );
            }
            else
            {
                sb .AppendFormat(@"******************* Item #{0} logging ********************", (fileItem.UserData as DliItemInfo).Id) ;
            }

            Log.Debug( sb.ToString() );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LogPresetInfo( )
        {
            if ( !Log.IsDebugEnabled )
            {
                return;
            }

            Preset preset = GetSelectedPreset( );

            if ( preset == null )
            {
                return;
            }
            Log.Debug( "Current preset as string : " + preset . AsString( ) );
            return;
        }

        // file was choosed to download
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CanConvertItem( DliItem item, bool isLast )
        {
            // Only Ready, Paused and PreReady items can go on to conversion; every other state
            // returns false.
            switch ( item . State )
            {
                case DliItem . ItemState . Ready:
                case DliItem . ItemState . Paused:
                case DliItem . ItemState . PreReady:
                    break;
                default:
                    return false;
            }

            DliItemInfo info;
            if ( !DownloadUtilities . TryGetItemInfo( item, out info ) )
            {
                return false;
            }

            if ( !item . IsMultiItem )
            {
                return true;
            }

            // A multi-item needs at least one checked sub-item to be convertible.
            if ( info . CheckedSubItems . Count != 0 )
            {
                return true;
            }

            // The warning dialog appears only when isLast is true; otherwise the method returns
            // false without telling the user.
            if ( isLast )
            {
                MessageBoxEx. Show( this, (string) GetNoVideoSelectedText( ), (string) GetSelectVideosText( ), MessageBoxButtons . OK, MessageBoxIcon . Asterisk );
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        double SumSelectedDuration( )
        {
            double totalSize = 0;

            foreach ( DliItem item in downloadList . Items )
            {
                // Only native-wrapper items and items in pendingItems contribute; every other item
                // is skipped.
                if ( !IsNativeWrapper( item ) && !pendingItems . Contains( item ) )
                {
                    continue;
                }
                if ( item . IsMultiItem )
                {
                    // For a multi-item, only the duration of its selected videos counts, not the
                    // item's whole duration.
                    totalSize += ( (DliItemInfo) item . UserData ) . SelectedVideosDuration;
                }
                else
                {
                    totalSize += item . Duration;
                }
            }
            return totalSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        float GetTotalProgress( )
        {
            float totalProgress = 0.0f;
            try
            {
                // The total uses the same filter as the loop below, so the item shares add up to
                // 1.
                float totalItemsDuration = (float) SumSelectedDuration( );

                foreach ( DliItem item in downloadList . Items )
                {
                    if ( !IsNativeWrapper( item ) && !pendingItems . Contains( item ) )
                    {
                        continue;
                    }
                    double itemDuration;

                    if ( item . IsMultiItem )
                    {
                        itemDuration = ( (DliItemInfo) item . UserData ) . SelectedVideosDuration;
                    }
                    else
                    {
                        itemDuration = item . Duration;
                    }
                    // Turns the duration into a fraction of the total. If the total is zero, this
                    // floating-point division gives NaN or infinity rather than throwing.
                    itemDuration /= totalItemsDuration;

                    float itemProgress;

                    if ( !IsNativeWrapper( item ) )
                    {
                        // An item that passed the filter but is not a native wrapper can only be
                        // one from pendingItems, and it counts as fully done.
                        itemProgress = 100;
                    }
                    else if ( item . IsMultiItem || !GetProvider( ) . getBool( PropertyNames . ConversionNeeded . ToString( ) ) )
                    {
                        itemProgress = item . Progress;
                    }
                    else
                    {
                        // Downloading fills the range 0–50 and converting fills 50–100. Example:
                        // Progress 40 while Converting gives (1 + 0.4) × 50 = 70; Progress 40 in
                        // any other state gives 20.
                        itemProgress = ( ( item . State == DliItem . ItemState . Converting ? 1 : 0 ) + ( item . Progress / 100f ) ) * 50;
                    }
                    // Example: an item of 30 s out of 120 s at 70 adds 0.25 × 70 = 17.5 to the
                    // total.
                    totalProgress += (float) ( itemProgress * itemDuration );
                }
            }
            catch ( Exception ex )
            {
                // The exception is logged and the sum built so far is returned, so the result can
                // be partial.
                Log . Error( "Exception at [GetTotalProgress]" + ex . Message );
            }
            return totalProgress;
        }
    }
}
