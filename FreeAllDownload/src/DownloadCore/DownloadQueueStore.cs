/*
 * Persists download-list state as XML files in a per-app settings folder and restores it. The flow
 * runs in this order: LoadSavedState reads the settings file, collects the URLs of Ready items
 * into pendingUrls and Completed items into LoadedItems, writes those completed items to the queue
 * file through SaveQueue(true), then clears LoadedItems. LoadQueue later reads the queue file back
 * into LoadedItems. SaveState writes completed loaded items, completed queue items and part of the
 * visible item collection to the settings file. The popular list has its own file, read by
 * LoadItems and written by SavePopularList. The readers share one reader field and a set of
 * strict, hand-written pull-parsing helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using static AlnoZa.Utils.MediaFormatHelper;
using DownloadHelpers;

namespace DownloadCore
{
	/// <summary>
	/// Keeps lists of loaded, queued and popular items and the file paths derived from the data
	/// folder; queueLock serializes queue and state file access.
	/// </summary>
	class DownloadQueueStore
	{
		/// <summary>
		/// Element and attribute names used both when writing and when parsing, so a rename here
		/// changes the file format and stops older files from parsing.
		/// </summary>
		public static readonly string RootElementName = "items";
		public static readonly string XmlnsAttributeName = "xmlns";
		public static readonly string ItemElementName = "popular-item";
		public static readonly string EntryElementName = "item";
		public static readonly string PlaylistElementName = "playlist";
		public static readonly string ImageNameAttributeName = "image-name";
		public static readonly string ProgressAttributeName = "progress";
		public static readonly string FormatAttributeName = "format";
		public static readonly string ErrorAttributeName = "error";
		public static readonly string ExtraAttributeName = "extra";
		public static readonly string ThumbnailAttributeName = "thumbnail";
		public static readonly string VideoCountAttributeName = "video-count";
		public static readonly string CheckedVideoCountAttributeName = "checked-video-count";
		public static readonly string EstimatedSizeAttributeName = "size";
		public static readonly string DefaultFormatAttributeName = "default-format";
		public static readonly string TypeAttributeName = "type";
		public static readonly string StateAttributeName = "state";
		public static readonly string StatusAttributeName = "status";
		public static readonly string UrlAttributeName = "url";
		public static readonly string TitleAttributeName = "title";
		public static readonly string DurationAttributeName = "duration";
		public static readonly string SelectedFormatAttributeName = "format-selector";
		public static readonly string ImagePathAttributeName = "image";
		public static readonly string OutputFileAttributeName = "output";
		public static readonly string CheckedAttributeName = "checked";
		public static readonly string LastErrorAttributeName = "error-status";
		public static readonly string LastErrorMessageAttributeName = "error-message";
		public static readonly string DownloadDateAttributeName = "completed-at";
		public static readonly string CultureAttributeName = "culture";
		public static readonly string GroupIdAttributeName = "id";
		public static readonly string ImageResourceAttributeName = "ImageResourceName";
		public static readonly string CategoryAttributeName = "category";

		private object spareLock;

		/// <summary>
		/// Items currently queued for download; SaveQueue writes the Completed ones to the settings
		/// file, and their presence alone makes IsActive true.
		/// </summary>
		public List<DliItem> QueueItems;

		/// <summary>
		/// Completed items restored from a file; it is filled by ReadItems and emptied again
		/// whenever a load fails or LoadSavedState finishes its handoff to the queue file.
		/// </summary>
		public List<DliItem> LoadedItems;

		/// <summary>
		/// Entries of the popular list, rebuilt by LoadItems and written out as-is by
		/// SavePopularList.
		/// </summary>
		public List<PopularListItem> PopularItems;

		/// <summary>
		/// Manual activity flag; ProcessItemElement sets it when a completed item is restored, and
		/// Reset, ClearStoredData and the ForceActive and IsActive setters overwrite it.
		/// </summary>
		private bool isActive;

		/// <summary>
		/// Shared by all instances and created by the first constructor call, so static use before
		/// any instance exists would see null.
		/// </summary>
		private static ILogWriter log;

		private static readonly string AppFolderName = "FreeCoubDownload";

		private static readonly string PopularListFilePrefix = "PopularList";

		/// <summary>
		/// Written as the xmlns attribute value on the root element of both output files.
		/// </summary>
		private static readonly string NamespaceValue = "";

		/// <summary>
		/// Folder under the data folder that holds the settings, queue and popular list files, plus
		/// thumbnails saved by WriteItem.
		/// </summary>
		private string settingsFolder;
		private string stateFilePath;
		private string popularListFilePath;
		private string queueFilePath;
		/// <summary>
		/// One reader shared by all load methods; each method replaces it and closes it in its
		/// finally block, so two loads must not overlap on one instance.
		/// </summary>
		private XmlTextReader reader;
		/// <summary>
		/// URLs of Ready items found while reading. It is created only in LoadSavedState, so
		/// GetPendingUrls, JoinUrls and any read that meets a Ready item need LoadSavedState to
		/// have run first.
		/// </summary>
		private List<string> pendingUrls;
		/// <summary>
		/// The visible item list; SaveQueue walks it backwards from just before CurrentItem when
		/// writing the settings file.
		/// </summary>
		private AlnoZa.Controls.Dl2View.DliItemCollection itemCollection;

		/// <summary>
		/// Six fractional digits, so a written completion time round-trips through ParseDate
		/// without losing sub-second precision.
		/// </summary>
		private static readonly string DateFormat = "yyyy-MM-dd HH:mm:ss.ffffff";

		/// <summary>
		/// Guards LoadQueue, LoadSavedState and SaveQueue. C# locks are re-entrant for the same
		/// thread, so the SaveQueue call made inside LoadSavedState does not block on it.
		/// </summary>
		private object queueLock;

		private DliItem currentItem;

		/// <summary>
		/// Marks the item in itemCollection that SaveQueue stops before; null makes SaveQueue
		/// include the whole collection.
		/// </summary>
		public DliItem CurrentItem
		{
			get
			{
				return currentItem;
			}
			set
			{
				currentItem = value;
			}
		}

		/// <summary>
		/// Reads as true if the flag was set or at least one item is queued; for example, the flag
		/// false with two queued items still gives true. Setting it only changes the flag.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return isActive || QueueItems != null && QueueItems.Count > 0;
			}
			set
			{
				isActive = value;
			}
		}

		/// <summary>
		/// Returns true as soon as a queued item is Completed; otherwise falls back to the raw flag
		/// rather than the IsActive property, so a non-empty queue with no completed items gives
		/// false unless the flag is set.
		/// </summary>
		public bool AnyItemCompleted()
		{
			if (QueueItems != null && QueueItems.Count > 0)
			{
				foreach (DliItem queueItem in QueueItems)
				{
					if (queueItem.State == DliItem.ItemState.Completed)
					{
						return true;
					}
				}
			}
			return isActive;
		}

		/// <summary>
		/// Write-only alias for the flag, with the same effect as the IsActive setter.
		/// </summary>
		public bool ForceActive
		{
			set
			{
				isActive = value;
			}
		}

		/// <summary>
		/// Builds the three file paths under dataFolder plus the fixed app folder name, and moves
		/// an existing folder from another location into place when the local files are missing.
		/// </summary>
		public DownloadQueueStore(AlnoZa.Controls.Dl2View.DliItemCollection items, string dataFolder)
		{
			spareLock = new object();
			QueueItems = new List<DliItem>();
			LoadedItems = new List<DliItem>();
			PopularItems = new List<PopularListItem>();
			queueLock = new object();
			// The logger is static, so only the first instance creates it and later instances
			// reuse it.
			if (log == null)
			{
				log = (ILogWriter)Logger.GetLogger(typeof(DownloadQueueStore).Name);
			}
			itemCollection = items;
			settingsFolder = Path.Combine(dataFolder, AppFolderName);
			stateFilePath = Path.Combine(settingsFolder, AppFolderName + "Settings.xml");
			popularListFilePath = Path.Combine(settingsFolder, PopularListFilePrefix + ".xml");
			queueFilePath = Path.Combine(settingsFolder, AppFolderName + "Queue.xml");
			// Runs only when no settings file exists yet, so an existing folder is never replaced.
			if (!File.Exists(stateFilePath))
			{
				try
				{
					string oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, "coub-free-download") + "\\";
					// Trailing backslashes are trimmed so GetFileName returns the last folder
					// name; for "C:\Data\Profile\" it yields "Profile" instead of an empty string.
					string folder = dataFolder.EndsWith("\\") ? dataFolder.TrimEnd("\\".ToCharArray()) : dataFolder;
					string oldFolder = Path.Combine(Path.Combine(oldRoot, Path.GetFileName(folder)), AppFolderName);
					string oldStateFile = Path.Combine(oldFolder, AppFolderName + "Settings.xml");
					if (File.Exists(oldStateFile))
					{
						// Moves the whole folder, settings and popular list included. If the
						// target folder already exists the move throws, and that is only logged.
						Directory.Move(oldFolder, settingsFolder);
					}
				}
				catch (Exception ex)
				{
					log.Error("Failed to move settings file: " + ex.Message);
				}
			}
			// Checked after the first block, so when that block already moved the folder, this
			// file usually exists and the second move is not tried.
			if (!File.Exists(popularListFilePath))
			{
				try
				{
					string oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, "coub-free-download") + "\\";
					string folder = dataFolder.EndsWith("\\") ? dataFolder.TrimEnd("\\".ToCharArray()) : dataFolder;
					string oldFolder = Path.Combine(Path.Combine(oldRoot, Path.GetFileName(folder)), AppFolderName);
					string oldPopularListFile = Path.Combine(oldFolder, PopularListFilePrefix + ".xml");
					if (File.Exists(oldPopularListFile))
					{
						Directory.Move(oldFolder, settingsFolder);
					}
				}
				catch (Exception ex)
				{
					log.Error("Failed to move settings file: " + ex.Message);
				}
			}
		}

		public string GetQueueFilePath()
		{
			return popularListFilePath;
		}

		/// <summary>
		/// Throws if LoadSavedState has not created the list yet; the returned wrapper is read-only
		/// but still reflects later additions.
		/// </summary>
		public IList<string> GetPendingUrls()
		{
			return pendingUrls.AsReadOnly();
		}

		/// <summary>
		/// Joins pending URLs with newline separators and no trailing separator; with URLs a and b
		/// the result is "a\nb", and with an empty list it is null rather than an empty string.
		/// </summary>
		public string JoinUrls()
		{
			string result = null;
			foreach (string url in pendingUrls)
			{
				result = string.IsNullOrEmpty(result) ? (result + url) : (result + "\n" + url);
			}
			return result;
		}

		/// <summary>
		/// Forgets in-memory queue state only; files on disk are left as they are.
		/// </summary>
		public void Reset()
		{
			QueueItems.Clear();
			LoadedItems.Clear();
			CurrentItem = null;
			isActive = false;
		}

		/// <summary>
		/// Deletes the settings folder's contents, which include all three XML files and saved
		/// thumbnails. The in-memory lists are not touched.
		/// </summary>
		public void ClearStoredData()
		{
			if (log.IsInfoEnabled)
			{
				log.Info("Stored data was removed");
			}
			FileUtils.EmptyDirectory(settingsFolder, null);
			isActive = false;
		}

		/// <summary>
		/// Reads the queue file into LoadedItems. A missing file is a silent no-op, and any parse
		/// error leaves LoadedItems empty instead of half-filled.
		/// </summary>
		public void LoadQueue()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Starting to read downloading items data");
			}
			if (!File.Exists(queueFilePath))
			{
				return;
			}
			lock (queueLock)
			{
				try
				{
					reader = new XmlTextReader(queueFilePath);
					// A null resolver keeps the reader from fetching external resources that the
					// XML refers to.
					reader.XmlResolver = null;
				}
				catch (Exception e)
				{
					if (log.IsWarningEnabled)
					{
						log.Warning(string.Format("Error creating xml reader: {0}", e.Message));
					}
				}
				try
				{
					// The file must start with an XML declaration and then the root element, and
					// nothing may come between them; see the two helpers below.
					ReadXmlDeclaration();
					ReadRootElement(RootElementName);
					ReadItems();
				}
				catch (XmlException m)
				{
					if (log.IsWarningEnabled)
					{
						log.Warning(string.Format("Error reading downloading items file: {0}", m.Message));
					}
					// Items already added before the error are discarded, so a partial load never
					// reaches callers.
					LoadedItems.Clear();
				}
				catch (Exception o)
				{
					if (log.IsWarningEnabled)
					{
						log.Warning(string.Format("Error reading downloading items file: {0}", o.Message));
					}
					LoadedItems.Clear();
				}
				finally
				{
					// If the reader could not be created, this still runs, on the reader left over
					// from an earlier load or on null.
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Rebuilds PopularItems from the popular list file. The root element and each child use
		/// the same element name, matching what SavePopularList writes. A missing file returns
		/// without clearing the list.
		/// </summary>
		public void LoadItems()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Reading search data is disabled");
			}
			if (!File.Exists(popularListFilePath))
			{
				return;
			}
			try
			{
				reader = new XmlTextReader(popularListFilePath);
				reader.XmlResolver = null;
			}
			catch (Exception e)
			{
				if (log.IsWarningEnabled)
				{
					log.Warning(string.Format("Error creating xml reader: {0}", e.Message));
				}
			}
			try
			{
				// Cleared before parsing, so on a read error PopularItems keeps only the entries
				// read before the failure.
				PopularItems.Clear();
				ReadXmlDeclaration();
				ReadRootElement(ItemElementName);
				// Any element other than the item element throws; end elements, whitespace and
				// other node types are passed over.
				while (reader.Read())
				{
					XmlNodeType nodeType = reader.NodeType;
					if (nodeType == XmlNodeType.Element)
					{
						if (reader.Name.Equals(ItemElementName))
						{
							ReadPopularItem();
						}
						else
						{
							throw new XmlException("Unknown tag: " + reader.Name);
						}
					}
				}
			}
			catch (XmlException m)
			{
				if (log.IsWarningEnabled)
				{
					log.Warning(string.Format("Failed to read items data. File: {0}", m.Message));
				}
				LoadedItems.Clear();
			}
			catch (Exception o)
			{
				if (log.IsWarningEnabled)
				{
					log.Warning(string.Format("Error reading downloading items file: {0}", o.Message));
				}
				LoadedItems.Clear();
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Converts the settings file into the queue file: Completed items are rewritten through
		/// SaveQueue(true), and Ready URLs stay in pendingUrls for the caller. Unlike LoadQueue, it
		/// does not check that the file exists first, so a missing file ends in the catch blocks.
		/// </summary>
		public void LoadSavedState()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Starting to read downloading items data");
			}
			lock (queueLock)
			{
				try
				{
					reader = new XmlTextReader(stateFilePath);
					reader.XmlResolver = null;
				}
				catch (Exception e)
				{
					if (log.IsErrorEnabled)
					{
						log.Error(string.Format("Error creating xml reader: {0}", e.Message));
					}
				}
				try
				{
					// Created fresh on every call, so the pending URLs always come from the latest
					// settings file only.
					pendingUrls = new List<string>();
					LoadedItems.Clear();
					ReadXmlDeclaration();
					ReadRootElement(RootElementName);
					ReadItems();
					// Runs while queueLock is held; re-entering the lock in SaveQueue is allowed
					// because the same thread already owns it.
					SaveQueue(true);
					// Once the items are in the queue file they are dropped from memory; LoadQueue
					// reads them back later.
					LoadedItems.Clear();
				}
				catch (XmlException m)
				{
					if (log.IsWarningEnabled)
					{
						log.Warning(string.Format("Error reading downloading items file: {0}", m.Message));
					}
					LoadedItems.Clear();
				}
				catch
				{
					if (log.IsWarningEnabled)
					{
						log.Warning("Failed to read downloading items file");
					}
					LoadedItems.Clear();
				}
				finally
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Reads exactly one node, so any leading comment or whitespace before the declaration
		/// makes the file invalid.
		/// </summary>
		private void ReadXmlDeclaration()
		{
			reader.Read();
			if (reader.NodeType != XmlNodeType.XmlDeclaration)
			{
				throw new XmlException("Xml declaration was not found");
			}
		}

		/// <summary>
		/// IsStartElement skips whitespace and comments before checking the name, so the root may
		/// follow the declaration on a new line.
		/// </summary>
		private void ReadRootElement(string name)
		{
			reader.Read();
			if (!reader.IsStartElement(name))
			{
				throw new XmlException("Xml root was not found: " + name);
			}
		}

		/// <summary>
		/// Walks the whole document after the root start tag and dispatches each element from the
		/// known list to ProcessItemElement. Popular-item elements are tolerated and ignored. The
		/// root end tag must be seen before the end of the document, or the file counts as
		/// truncated.
		/// </summary>
		private void ReadItems()
		{
			bool rootClosed = false;
			int type;
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (IsKnownTag(reader.Name))
					{
						// A missing or non-numeric type attribute becomes 0, since int.TryParse
						// stores 0 on failure, so such elements are read as single entries.
						ParseInt(reader.GetAttribute(TypeAttributeName), out type);
						ProcessItemElement(type);
					}
					else if (!reader.Name.Equals(ItemElementName))
					{
						throw new XmlException("Unknown tag: " + reader.Name);
					}
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					// End tags of known elements are ignored because their content was consumed
					// when the start tag was handled; only the root end tag marks completion.
					if (!IsKnownTag(reader.Name) && !reader.Name.Equals(ItemElementName))
					{
						if (!reader.Name.Equals(RootElementName))
						{
							throw new XmlException("Unknown tag: " + reader.Name);
						}
						rootClosed = true;
					}
				}
				else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
				{
					throw new XmlException("Unknown node type: " + reader.NodeType.ToString());
				}
				// Pumps the Windows Forms message loop once per node, so reading a large file on
				// the UI thread keeps the window responsive, and UI events can run in the middle
				// of a load.
				System.Windows.Forms.Application.DoEvents();
			}
			if (!rootClosed)
			{
				throw new XmlException("All tags were not processed");
			}
		}

		/// <summary>
		/// Chooses what to do by state. Ready items only add their URL to pendingUrls, and for
		/// playlists the child entries are skipped. Completed items become DliItem objects in
		/// LoadedItems. Failed and Cancelled items are passed over.
		/// </summary>
		private void ProcessItemElement(int type)
		{
			// A missing or unrecognized state reads as Ready, so such an element adds its URL to
			// pendingUrls.
			DliItem.ItemState state = ParseState(reader.GetAttribute(StateAttributeName));
			if (state == DliItem.ItemState.Ready)
			{
				pendingUrls.Add(reader.GetAttribute(UrlAttributeName));
				if (type > 0)
				{
					SkipSubItems();
				}
				return;
			}
			if (state != DliItem.ItemState.Completed)
			{
				return;
			}
			// Goes through the property setter, which sets the raw flag so that AnyItemCompleted
			// also reports true.
			IsActive = true;
			DliItem item = new DliItem(reader.GetAttribute(UrlAttributeName));
			item.State = state;
			// Type 0 is a single entry and type 1 a playlist with child entries; any other type is
			// added with only its URL and state filled in.
			if (type == 0)
			{
				ReadEntry(item, false);
			}
			else if (type == 1)
			{
				ReadPlaylist(item);
			}
			LoadedItems.Add(item);
		}

		/// <summary>
		/// Builds one popular-list entry from its attributes. Titles containing "[deleted]", in any
		/// letter case, are dropped.
		/// </summary>
		private void ReadPopularItem()
		{
			string url = reader.GetAttribute(UrlAttributeName);
			string title = reader.GetAttribute(TitleAttributeName);
			if (title.ToLower().Contains("[deleted]"))
			{
				return;
			}
			string groupId = reader.GetAttribute(GroupIdAttributeName);
			string imageResource = reader.GetAttribute(ImageResourceAttributeName);
			string category = reader.GetAttribute(CategoryAttributeName);
			// A missing or non-numeric id or category becomes 0, because uint.TryParse stores 0 on
			// failure, and the category number is cast to the enum unchecked.
			uint groupIdValue = 0u;
			uint.TryParse(groupId, out groupIdValue);
			uint categoryValue = 0u;
			uint.TryParse(category, out categoryValue);
			PopularListItem popularItem = new PopularListItem(url, title, groupIdValue, (PopularListCategory)(int)categoryValue, imageResource);
			PopularItems.Add(popularItem);
		}

		/// <summary>
		/// Normalizes ISO-like text before an exact parse: the T separator becomes a space, Z,
		/// +00:00 and quotes are removed, and slashes become dashes. Empty input or a failed parse
		/// yields the current local time instead of throwing.
		/// </summary>
		private DateTime ParseDate(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				log.Debug("Date to convert is empty");
				return DateTime.Now;
			}
			DateTime date = DateTime.Now;
			CultureInfo culture = CultureInfo.InvariantCulture;
			text = text.Replace("T", " ");
			text = text.Replace("Z", "");
			text = text.Replace("+00:00", "");
			text = text.Replace("\"", "");
			text = text.Replace("/", "-");
			try
			{
				date = DateTime.ParseExact(text, DateFormat, culture);
			}
			catch (Exception ex)
			{
				log.Debug("Failed to parse " + text + " from xml. Exception: " + ex.ToString());
			}
			return date;
		}

		/// <summary>
		/// Fills a DliItem and a new DliItemInfo from an entry element. For a top-level entry the
		/// caller's state is kept; a playlist child reads its own state and checked flag from the
		/// element.
		/// </summary>
		private void ReadEntry(DliItem item, bool belongsToPlaylist)
		{
			string title = reader.GetAttribute(TitleAttributeName);
			string duration = reader.GetAttribute(DurationAttributeName);
			string selectedFormat = reader.GetAttribute(SelectedFormatAttributeName);
			string downloadDate = reader.GetAttribute(DownloadDateAttributeName);
			// The culture attribute that WriteItem stores is read here but not used.
			reader.GetAttribute(CultureAttributeName);
			string imagePath = reader.GetAttribute(ImagePathAttributeName);
			string status = reader.GetAttribute(StatusAttributeName);
			string outputFile = reader.GetAttribute(OutputFileAttributeName);
			string lastErrorMessage = reader.GetAttribute(LastErrorMessageAttributeName);
			string estimatedSize = reader.GetAttribute(EstimatedSizeAttributeName);
			uint lastError = 0u;
			// Durations are stored as TimeSpan text; for example "00:02:05" parses to 125 seconds,
			// and a missing or bad value leaves 0.
			TimeSpan parsedDuration = TimeSpan.FromSeconds(0d);
			item.Title = title;
			item.EstimatedSize = estimatedSize;
			item.ImagePath = imagePath;
			try
			{
				uint.TryParse(reader.GetAttribute(LastErrorAttributeName), out lastError);
				TimeSpan.TryParse(duration, out parsedDuration);
			}
			catch
			{
			}
			item.Duration = (int)parsedDuration.TotalSeconds;
			item.SelectedFormat = selectedFormat;
			DliItemInfo info = new DliItemInfo();
			info.InfoDetectedSuccessfully = true;
			info.BelongsToPlaylist = belongsToPlaylist;
			info.OutputFileNameAfterDownloading = outputFile;
			// The date format must match the one WriteItem uses, or the date silently falls back
			// to the current time.
			info.DownloadDate = ParseDate(downloadDate);
			if (belongsToPlaylist)
			{
				int isChecked;
				ParseInt(reader.GetAttribute(CheckedAttributeName), out isChecked);
				// Only the value 1 counts as checked; a missing attribute parses to 0 and leaves
				// the child unchecked.
				item.Checked = isChecked == 1;
				item.State = ParseState(reader.GetAttribute(StateAttributeName));
			}
			item.Status = status;
			// A failed item with no status gets the no-video status, which the next check then
			// marks as fatal.
			if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status))
			{
				item.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
			}
			// Items whose status equals one of these three resource strings are flagged as failed
			// fatally, so comparison depends on the current resource language matching the one
			// used when saving.
			if (item.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload)
				|| item.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError)
				|| item.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
			{
				item.IsFailedFatally = true;
			}
			info.LastError = lastError;
			info.LastErrorMessage = lastErrorMessage;
			item.UserData = info;
		}

		/// <summary>
		/// Reads the playlist's own attributes, then each child entry until the playlist end tag. A
		/// self-closing playlist has no end tag, so it returns right after the attributes.
		/// </summary>
		private void ReadPlaylist(DliItem playlist)
		{
			DliItemInfo info = ReadPlaylistInfo(playlist);
			if (reader.IsEmptyElement)
			{
				return;
			}
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (!IsKnownTag(reader.Name))
					{
						throw new XmlException("Unknown tag: " + reader.Name);
					}
					// Children are added to the playlist's DliItemInfo, not to LoadedItems, so
					// they travel with their parent.
					DliItem subItem = new DliItem(reader.GetAttribute("url"));
					ReadEntry(subItem, true);
					info.AddSubItem(subItem);
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					if (reader.Name == PlaylistElementName)
					{
						return;
					}
					// The end tag of a child entry is expected between children; any other end tag
					// except the playlist's own is rejected.
					if (reader.Name != EntryElementName)
					{
						throw new XmlException("Unknown tag: " + reader.Name);
					}
				}
				else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
				{
					throw new XmlException("Unknown node type: " + reader.NodeType.ToString());
				}
				System.Windows.Forms.Application.DoEvents();
			}
		}

		/// <summary>
		/// Sets the playlist's kind, counts, duration, size, format, image, state and status on the
		/// DliItem, and returns a new info object that is also attached as its UserData so
		/// ReadPlaylist can add children to it.
		/// </summary>
		private DliItemInfo ReadPlaylistInfo(DliItem playlist)
		{
			string title = reader.GetAttribute(TitleAttributeName);
			string imagePath = reader.GetAttribute(ImagePathAttributeName);
			string status = reader.GetAttribute(StatusAttributeName);
			string downloadDate = reader.GetAttribute(DownloadDateAttributeName);
			reader.GetAttribute(CultureAttributeName);
			string estimatedSize = reader.GetAttribute(EstimatedSizeAttributeName);
			string duration = reader.GetAttribute(DurationAttributeName);
			int videoCount = 0;
			int checkedVideoCount = 0;
			int defaultFormat = 0;
			string outputFile = reader.GetAttribute(OutputFileAttributeName);
			string selectedFormat = reader.GetAttribute(SelectedFormatAttributeName);
			string lastErrorMessage = reader.GetAttribute(LastErrorMessageAttributeName);
			uint lastError = 0u;
			TimeSpan parsedDuration = TimeSpan.FromSeconds(0d);
			// Each TryParse leaves 0 when its attribute is missing or invalid, so a sparse element
			// still loads with zero counts and format.
			try
			{
				uint.TryParse(reader.GetAttribute(LastErrorAttributeName), out lastError);
				int.TryParse(reader.GetAttribute(VideoCountAttributeName), out videoCount);
				int.TryParse(reader.GetAttribute(CheckedVideoCountAttributeName), out checkedVideoCount);
				int.TryParse(reader.GetAttribute(DefaultFormatAttributeName), out defaultFormat);
				TimeSpan.TryParse(duration, out parsedDuration);
			}
			catch (Exception)
			{
			}
			playlist.Kind = DliItem.ItemKind.Playlist;
			playlist.Title = title;
			playlist.VideoCount = videoCount;
			playlist.CheckedVideoCount = checkedVideoCount;
			playlist.Duration = (int)parsedDuration.TotalSeconds;
			playlist.EstimatedSize = estimatedSize;
			playlist.SelectedFormat = selectedFormat;
			playlist.ImagePath = imagePath;
			playlist.State = ParseState(reader.GetAttribute(StateAttributeName));
			playlist.Status = status;
			if (playlist.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(playlist.Status))
			{
				playlist.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
			}
			if (playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload)
				|| playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError)
				|| playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
			{
				playlist.IsFailedFatally = true;
			}
			DliItemInfo info = new DliItemInfo();
			info.InfoDetectedSuccessfully = true;
			info.BelongsToPlaylist = false;
			info.ItemsReadyToDownload = true;
			// The output attribute holds the folder for playlists, so it fills both the output
			// folder and the output file name.
			info.OutputFolder = outputFile;
			info.OutputFileNameAfterDownloading = outputFile;
			info.LastErrorMessage = lastErrorMessage;
			info.LastError = lastError;
			info.DefaultFormatForPlaylist = defaultFormat;
			info.DownloadDate = ParseDate(downloadDate);
			playlist.UserData = info;
			return info;
		}

		/// <summary>
		/// Consumes child entries of a Ready playlist up to its end tag, so they are not seen as
		/// top-level items. Any element other than an entry throws.
		/// </summary>
		private void SkipSubItems()
		{
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (reader.Name != EntryElementName)
					{
						throw new XmlException("Unknown tag: " + reader.Name);
					}
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					if (reader.Name != EntryElementName)
					{
						if (reader.Name == "playlist")
						{
							return;
						}
						throw new XmlException("Unknown tag: " + reader.Name);
					}
				}
				else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
				{
					throw new XmlException("Unknown node type: " + reader.NodeType.ToString());
				}
			}
		}

		/// <summary>
		/// Recognizes four states by exact, case-sensitive enum name; null, other names and any
		/// other state fall back to Ready.
		/// </summary>
		private DliItem.ItemState ParseState(string text)
		{
			if (DliItem.ItemState.Ready.ToString().Equals(text))
			{
				return DliItem.ItemState.Ready;
			}
			if (DliItem.ItemState.Completed.ToString().Equals(text))
			{
				return DliItem.ItemState.Completed;
			}
			if (DliItem.ItemState.Failed.ToString().Equals(text))
			{
				return DliItem.ItemState.Failed;
			}
			if (DliItem.ItemState.Cancelled.ToString().Equals(text))
			{
				return DliItem.ItemState.Cancelled;
			}
			return DliItem.ItemState.Ready;
		}

		/// <summary>
		/// Accepts seven names: the playlist and entry elements plus five further names from the
		/// constant list. Matching is exact and case-sensitive, and the array is rebuilt on every
		/// call.
		/// </summary>
		private bool IsKnownTag(string name)
		{
			string[] tags = new string[7];
			tags[0] = PlaylistElementName;
			tags[1] = ImageNameAttributeName;
			tags[2] = ProgressAttributeName;
			tags[3] = FormatAttributeName;
			tags[4] = ErrorAttributeName;
			tags[5] = ExtraAttributeName;
			tags[6] = EntryElementName;
			List<string> tagList = new List<string>(tags);
			return !(tagList.IndexOf(name) == -1);
		}

		/// <summary>
		/// The -1 set first is always overwritten, because TryParse gives 0 on failure and does not
		/// throw for bad text, so the result is the parsed number or 0.
		/// </summary>
		private void ParseInt(string text, out int value)
		{
			value = -1;
			try
			{
				int.TryParse(text, out value);
			}
			catch (Exception)
			{
				throw new XmlException("Error converting string to int value: " + text);
			}
		}

		/// <summary>
		/// Writes the settings file, not the queue file, using LoadedItems, QueueItems and the
		/// visible collection.
		/// </summary>
		public void SaveState()
		{
			log.Debug("Starting save downloading items data");
			SaveQueue(false);
			log.Debug("Saving downloading items");
		}

		/// <summary>
		/// A missing file does not throw from File.Delete; other failures such as a locked file are
		/// logged and swallowed.
		/// </summary>
		public void DeleteQueueFile()
		{
			try
			{
				File.Delete(queueFilePath);
			}
			catch (Exception)
			{
				if (log.IsErrorEnabled)
				{
					log.Error("Was not possible to delete downloading items file: " + queueFilePath);
				}
			}
		}

		/// <summary>
		/// Writes PopularItems using the same element name for the root and each child, the layout
		/// that LoadItems expects. Write errors are logged, and the success message is logged
		/// either way.
		/// </summary>
		public void SavePopularList()
		{
			if (log.IsInfoEnabled)
			{
				log.Info("Starting save popular list data");
			}
			if (!Directory.Exists(settingsFolder))
			{
				try
				{
					Directory.CreateDirectory(settingsFolder);
				}
				catch (Exception)
				{
					if (log.IsErrorEnabled)
					{
						log.Error("Was not possible to create settings folder: " + settingsFolder);
					}
					return;
				}
			}
			try
			{
				// A null encoding makes XmlTextWriter use UTF-8. The file is overwritten in place,
				// so a failure partway through leaves a truncated file.
				using (XmlTextWriter writer = new XmlTextWriter(popularListFilePath, null))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement(ItemElementName);
					writer.WriteAttributeString(XmlnsAttributeName, NamespaceValue);
					foreach (PopularListItem popularItem in PopularItems)
					{
						writer.WriteStartElement(ItemElementName);
						writer.WriteAttributeString(UrlAttributeName, popularItem.Url);
						writer.WriteAttributeString(TitleAttributeName, popularItem.Title);
						writer.WriteAttributeString(GroupIdAttributeName, popularItem.GroupId.ToString());
						writer.WriteAttributeString(ImageResourceAttributeName, popularItem.ImageResourceName);
						writer.WriteAttributeString(CategoryAttributeName, ((int)popularItem.Category).ToString());
						writer.WriteFullEndElement();
					}
					writer.WriteFullEndElement();
					writer.Flush();
					writer.Close();
				}
			}
			catch (Exception o)
			{
				if (log.IsErrorEnabled)
				{
					log.Error("Was not possible to save settings file: " + o.Message);
				}
			}
			if (log.IsInfoEnabled)
			{
				log.Info("Popular list data saved");
			}
		}

		/// <summary>
		/// Writes completed LoadedItems, and for the settings file also completed QueueItems and
		/// the collection items before CurrentItem, to the queue file or the settings file.
		/// WriteItem's true result means an element was opened, so each write is closed here.
		/// </summary>
		public void SaveQueue(bool toQueueFile = false)
		{
			if (log.IsInfoEnabled)
			{
				log.Info("Starting save settings data");
			}
			if (!Directory.Exists(settingsFolder))
			{
				try
				{
					Directory.CreateDirectory(settingsFolder);
				}
				catch (Exception)
				{
					if (log.IsErrorEnabled)
					{
						log.Error("Was not possible to create settings folder: " + settingsFolder);
					}
					return;
				}
			}
			try
			{
				lock (queueLock)
				{
					using (XmlTextWriter writer = new XmlTextWriter(toQueueFile ? queueFilePath : stateFilePath, null))
					{
						writer.WriteStartDocument();
						writer.WriteStartElement(RootElementName);
						writer.WriteAttributeString(XmlnsAttributeName, NamespaceValue);
						for (int i = 0; i < LoadedItems.Count; i++)
						{
							DliItem loadedItem = LoadedItems[i];
							// The Completed test comes first, so WriteItem, which may save
							// thumbnails, runs only for completed items.
							if (loadedItem.State == DliItem.ItemState.Completed && WriteItem(writer, loadedItem))
							{
								writer.WriteFullEndElement();
							}
						}
						if (!toQueueFile)
						{
							for (int i = 0; i < QueueItems.Count; i++)
							{
								DliItem queueItem = QueueItems[i];
								if (queueItem.State == DliItem.ItemState.Completed && WriteItem(writer, queueItem))
								{
									writer.WriteFullEndElement();
								}
							}
							// Walks backwards from just before CurrentItem, or from the end when
							// there is none. With five items and CurrentItem at index 3, it writes
							// indexes 2, 1 and 0 in that order.
							int index = CurrentItem != null ? itemCollection.IndexOf(CurrentItem) - 1 : itemCollection.Count - 1;
							for (; index >= 0; index--)
							{
								DliItem listItem = itemCollection[index];
								// Items already written from QueueItems are skipped so they do not
								// appear twice; unlike the loops above, all states are written
								// here.
								if (QueueItems.Count > 0 && QueueItems.IndexOf(listItem) >= 0)
								{
									continue;
								}
								if (WriteItem(writer, listItem))
								{
									writer.WriteFullEndElement();
								}
							}
						}
						writer.WriteFullEndElement();
						writer.Flush();
						writer.Close();
					}
				}
			}
			catch (Exception ex)
			{
				if (log.IsErrorEnabled)
				{
					log.Error("Was not possible to save settings file: " + ex.Message);
				}
			}
			if (log.IsInfoEnabled)
			{
				log.Info("Settings data saved");
			}
		}

		/// <summary>
		/// Opens one element for the item and writes its attributes, returning true when the caller
		/// must close it. It returns false, with nothing written, when the item has no info object.
		/// </summary>
		private bool WriteItem(XmlTextWriter writer, DliItem item)
		{
			DliItemInfo info;
			// Items still opening are written as Ready single entries with empty image, status and
			// output, so the next load only puts their URL into pendingUrls.
			if (item.State == DliItem.ItemState.Opening)
			{
				writer.WriteStartElement(EntryElementName);
				writer.WriteAttributeString(TypeAttributeName, "0");
				writer.WriteAttributeString(StateAttributeName, DliItem.ItemState.Ready.ToString());
				writer.WriteAttributeString(UrlAttributeName, item.Url);
				writer.WriteAttributeString(TitleAttributeName, item.Title);
				writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
				writer.WriteAttributeString(SelectedFormatAttributeName, item.SelectedFormat);
				writer.WriteAttributeString(ImagePathAttributeName, string.Empty);
				writer.WriteAttributeString(StatusAttributeName, string.Empty);
				writer.WriteAttributeString(OutputFileAttributeName, string.Empty);
				return true;
			}
			if (!DownloadUtilities.TryGetItemInfo(item, out info))
			{
				return false;
			}
			// Playlists get the playlist element with type 1, and single videos get the entry
			// element with type 0. No child entries are written, so a saved playlist reads back as
			// a self-closing element.
			writer.WriteStartElement(item.IsMultiItem ? PlaylistElementName : EntryElementName);
			writer.WriteAttributeString(TypeAttributeName, item.IsMultiItem ? "1" : "0");
			writer.WriteAttributeString(StateAttributeName, item.State.ToString());
			writer.WriteAttributeString(UrlAttributeName, item.Url);
			writer.WriteAttributeString(TitleAttributeName, item.Title);
			writer.WriteAttributeString(EstimatedSizeAttributeName, item.EstimatedSize);
			if (item.IsMultiItem)
			{
				writer.WriteAttributeString(VideoCountAttributeName, item.VideoCount.ToString());
				// Prefers the live checked-children count from the info object and falls back to
				// the stored count when that list is null.
				string checkedCount = info.CheckedSubItems != null ? info.CheckedSubItems.Count.ToString() : item.CheckedVideoCount.ToString();
				writer.WriteAttributeString(CheckedVideoCountAttributeName, checkedCount);
				// Whole seconds become TimeSpan text; for example 125 is written as "00:02:05",
				// which ReadEntry parses back to 125.
				writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
				writer.WriteAttributeString(DefaultFormatAttributeName, info.DefaultFormatForPlaylist.ToString());
			}
			else
			{
				writer.WriteAttributeString(DurationAttributeName, TimeSpan.FromSeconds(item.Duration).ToString());
				writer.WriteAttributeString(SelectedFormatAttributeName, item.SelectedFormat);
			}
			// When no image file exists but a thumbnail is in memory, it is saved as a PNG named
			// after the title in the settings folder and the item's path is updated, so later
			// saves reuse that file.
			if ((string.IsNullOrEmpty(item.ImagePath) || !File.Exists(item.ImagePath)) && item.Thumbnail != null)
			{
				string fileName = string.Format("{0}{1}", FileUtils.MakeSafeName(item.Title), ".png");
				string imagePath = Path.Combine(settingsFolder, fileName);
				if (File.Exists(imagePath))
				{
					// An existing file with the same name gets an index appended instead of being
					// overwritten.
					imagePath = FileUtils.AppendIndexToFileName(imagePath);
				}
				try
				{
					item.Thumbnail.Save(imagePath);
					writer.WriteAttributeString(ImagePathAttributeName, imagePath);
					item.ImagePath = imagePath;
				}
				catch (Exception ex)
				{
					// If saving fails, no image attribute is written, and the item is still saved.
					log.Error("Failed to save thumbnail to file: " + ex.ToString());
				}
			}
			else
			{
				writer.WriteAttributeString(ImagePathAttributeName, item.ImagePath);
			}
			writer.WriteAttributeString(StatusAttributeName, item.Status);
			writer.WriteAttributeString(OutputFileAttributeName, info.OutputFileNameAfterDownloading);
			// Error details are written only for failed items, and the date and UI culture only
			// for completed ones, matching what the readers look for.
			if (item.State == DliItem.ItemState.Failed)
			{
				writer.WriteAttributeString(LastErrorAttributeName, info.LastError.ToString());
				writer.WriteAttributeString(LastErrorMessageAttributeName, info.LastErrorMessage);
			}
			if (item.State == DliItem.ItemState.Completed)
			{
				writer.WriteAttributeString(DownloadDateAttributeName, info.DownloadDate.ToString(DateFormat, CultureInfo.InvariantCulture));
				writer.WriteAttributeString(CultureAttributeName, System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
			}
			return true;
		}
	}
}
