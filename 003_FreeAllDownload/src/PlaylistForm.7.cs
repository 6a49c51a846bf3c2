using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		/// <summary>
		/// Designer-built layout; handler names do not match menu item names, so check each Click
		/// wiring before editing.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(global::FreeAllDownload.PlaylistForm));
			this.itemContextMenu = new global::System.Windows.Forms.ContextMenuStrip(this.components);
			this.copyUrlMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.copyTitleMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.deleteMenuItem2 = new global::System.Windows.Forms.ToolStripMenuItem();
			this.firstSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.openMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.detailsMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.sortByNameMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.propertiesMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.downloadMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.readyItemsMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.fourthSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.pauseMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.ninthSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.deleteMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.restartMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.copyUrlMenuItem2 = new global::System.Windows.Forms.ToolStripMenuItem();
			this.cancelMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.secondSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.exportMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.thirdSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.helpMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.sixthSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.exitMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.eighthSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.selectAllMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.clearSearchMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.aboutMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.invertSelectionMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.fifthSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.moveUpMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.moveDownMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.seventhSeparator = new global::System.Windows.Forms.ToolStripSeparator();
			this.largeIconsMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
			this.refreshTimer = new global::System.Windows.Forms.Timer(this.components);
			this.contextMenu = new global::System.Windows.Forms.ContextMenuStrip(this.components);
			this.exportDialog = new global::System.Windows.Forms.SaveFileDialog();
			this.selectAllCheckBox = new global::System.Windows.Forms.CheckBox();
			this.hintLabel = new global::System.Windows.Forms.Label();
			this.freeSpaceLabel = new global::System.Windows.Forms.Label();
			this.browseButton = new global::System.Windows.Forms.Button();
			this.downloadView = new global::AlnoZa.Controls.Dl2View();
			this.searchBox = new global::AlnoZa.Controls.SearchTextBox();
			this.playlistView = new global::AlnoZa.Controls.SkinListView();
			this.nameColumn = new global::System.Windows.Forms.ColumnHeader();
			this.sizeColumn = new global::System.Windows.Forms.ColumnHeader();
			this.durationColumn = new global::System.Windows.Forms.ColumnHeader();
			this.statusColumn = new global::System.Windows.Forms.ColumnHeader();
			this.itemContextMenu.SuspendLayout();
			this.SuspendLayout();
			this.itemContextMenu.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[]
			{
				this.copyUrlMenuItem,
				this.copyTitleMenuItem,
				this.deleteMenuItem2,
				this.firstSeparator,
				this.openMenuItem,
				this.fourthSeparator,
				this.pauseMenuItem,
				this.ninthSeparator,
				this.deleteMenuItem,
				this.restartMenuItem,
				this.copyUrlMenuItem2,
				this.cancelMenuItem,
				this.secondSeparator,
				this.exportMenuItem,
				this.thirdSeparator,
				this.helpMenuItem,
				this.sixthSeparator,
				this.exitMenuItem,
				this.eighthSeparator,
				this.selectAllMenuItem,
				this.clearSearchMenuItem,
				this.aboutMenuItem,
				this.invertSelectionMenuItem,
				this.fifthSeparator,
				this.moveUpMenuItem,
				this.moveDownMenuItem,
				this.seventhSeparator,
				this.largeIconsMenuItem
			});
			this.itemContextMenu.Name = StringTable.Gefvp2KgxB(44774);
			componentResourceManager.ApplyResources(this.itemContextMenu, StringTable.Gefvp2KgxB(44804));
			this.itemContextMenu.Opening += new global::System.ComponentModel.CancelEventHandler(this.ContextMenuOpening);
			this.copyUrlMenuItem.Name = StringTable.Gefvp2KgxB(44834);
			componentResourceManager.ApplyResources(this.copyUrlMenuItem, StringTable.Gefvp2KgxB(44862));
			this.copyUrlMenuItem.Click += new global::System.EventHandler(this.CopyTitles);
			this.copyTitleMenuItem.Name = StringTable.Gefvp2KgxB(44890);
			componentResourceManager.ApplyResources(this.copyTitleMenuItem, StringTable.Gefvp2KgxB(44914));
			this.copyTitleMenuItem.Click += new global::System.EventHandler(this.CopyUrls);
			this.deleteMenuItem2.Name = StringTable.Gefvp2KgxB(44938);
			componentResourceManager.ApplyResources(this.deleteMenuItem2, StringTable.Gefvp2KgxB(44962));
			this.deleteMenuItem2.Click += new global::System.EventHandler(this.OpenSelectedUrls);
			this.firstSeparator.Name = StringTable.Gefvp2KgxB(44986);
			componentResourceManager.ApplyResources(this.firstSeparator, StringTable.Gefvp2KgxB(45026));
			this.openMenuItem.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[]
			{
				this.detailsMenuItem,
				this.sortByNameMenuItem,
				this.propertiesMenuItem,
				this.downloadMenuItem,
				this.readyItemsMenuItem
			});
			this.openMenuItem.Name = StringTable.Gefvp2KgxB(45066);
			componentResourceManager.ApplyResources(this.openMenuItem, StringTable.Gefvp2KgxB(45088));
			this.openMenuItem.DropDownOpening += new global::System.EventHandler(this.OnMenuOpening);
			this.detailsMenuItem.Name = StringTable.Gefvp2KgxB(45110);
			componentResourceManager.ApplyResources(this.detailsMenuItem, StringTable.Gefvp2KgxB(45150));
			this.detailsMenuItem.Click += new global::System.EventHandler(this.OnSortSourceIdClicked);
			this.sortByNameMenuItem.Name = StringTable.Gefvp2KgxB(45190);
			componentResourceManager.ApplyResources(this.sortByNameMenuItem, StringTable.Gefvp2KgxB(45232));
			this.sortByNameMenuItem.Click += new global::System.EventHandler(this.OnSortSourceTitleClicked);
			this.propertiesMenuItem.Name = StringTable.Gefvp2KgxB(45274);
			componentResourceManager.ApplyResources(this.propertiesMenuItem, StringTable.Gefvp2KgxB(45322));
			this.propertiesMenuItem.Click += new global::System.EventHandler(this.OnSortSourceDurationClicked);
			this.downloadMenuItem.Name = StringTable.Gefvp2KgxB(45370);
			componentResourceManager.ApplyResources(this.downloadMenuItem, StringTable.Gefvp2KgxB(45410));
			this.downloadMenuItem.Click += new global::System.EventHandler(this.OnSortSourceSizeClicked);
			this.readyItemsMenuItem.Name = StringTable.Gefvp2KgxB(45450);
			componentResourceManager.ApplyResources(this.readyItemsMenuItem, StringTable.Gefvp2KgxB(45490));
			this.readyItemsMenuItem.Click += new global::System.EventHandler(this.OnSortSourceUploadDateClicked);
			this.fourthSeparator.Name = StringTable.Gefvp2KgxB(45530);
			componentResourceManager.ApplyResources(this.fourthSeparator, StringTable.Gefvp2KgxB(45578));
			this.pauseMenuItem.Name = StringTable.Gefvp2KgxB(45626);
			componentResourceManager.ApplyResources(this.pauseMenuItem, StringTable.Gefvp2KgxB(45644));
			this.pauseMenuItem.Click += new global::System.EventHandler(this.OnJumpToCurrentClick);
			this.ninthSeparator.Name = StringTable.Gefvp2KgxB(45662);
			componentResourceManager.ApplyResources(this.ninthSeparator, StringTable.Gefvp2KgxB(45704));
			this.deleteMenuItem.Name = StringTable.Gefvp2KgxB(45746);
			componentResourceManager.ApplyResources(this.deleteMenuItem, StringTable.Gefvp2KgxB(45776));
			this.deleteMenuItem.Click += new global::System.EventHandler(this.RedownloadSelected);
			this.restartMenuItem.Name = StringTable.Gefvp2KgxB(45806);
			componentResourceManager.ApplyResources(this.restartMenuItem, StringTable.Gefvp2KgxB(45856));
			this.restartMenuItem.Click += new global::System.EventHandler(this.NotifyFailedUrls);
			componentResourceManager.ApplyResources(this.copyUrlMenuItem2, StringTable.Gefvp2KgxB(45906));
			this.copyUrlMenuItem2.Name = StringTable.Gefvp2KgxB(45928);
			this.copyUrlMenuItem2.Click += new global::System.EventHandler(this.SyncListItems);
			componentResourceManager.ApplyResources(this.cancelMenuItem, StringTable.Gefvp2KgxB(45950));
			this.cancelMenuItem.Name = StringTable.Gefvp2KgxB(45978);
			this.cancelMenuItem.Click += new global::System.EventHandler(this.ReloadItems);
			this.secondSeparator.Name = StringTable.Gefvp2KgxB(46006);
			componentResourceManager.ApplyResources(this.secondSeparator, StringTable.Gefvp2KgxB(46054));
			this.exportMenuItem.Name = StringTable.Gefvp2KgxB(46102);
			componentResourceManager.ApplyResources(this.exportMenuItem, StringTable.Gefvp2KgxB(46132));
			this.exportMenuItem.Click += new global::System.EventHandler(this.OpenSelectedItemFolder);
			this.thirdSeparator.Name = StringTable.Gefvp2KgxB(46162);
			componentResourceManager.ApplyResources(this.thirdSeparator, StringTable.Gefvp2KgxB(46206));
			this.helpMenuItem.Name = StringTable.Gefvp2KgxB(46250);
			componentResourceManager.ApplyResources(this.helpMenuItem, StringTable.Gefvp2KgxB(46290));
			this.helpMenuItem.Click += new global::System.EventHandler(this.ExportSelectedUrls);
			this.sixthSeparator.Name = StringTable.Gefvp2KgxB(46330);
			componentResourceManager.ApplyResources(this.sixthSeparator, StringTable.Gefvp2KgxB(46366));
			this.exitMenuItem.Name = StringTable.Gefvp2KgxB(46402);
			componentResourceManager.ApplyResources(this.exitMenuItem, StringTable.Gefvp2KgxB(46420));
			this.exitMenuItem.Click += new global::System.EventHandler(this.OnVideoItemsRequested);
			this.eighthSeparator.Name = StringTable.Gefvp2KgxB(46438);
			componentResourceManager.ApplyResources(this.eighthSeparator, StringTable.Gefvp2KgxB(46478));
			this.selectAllMenuItem.Name = StringTable.Gefvp2KgxB(46518);
			componentResourceManager.ApplyResources(this.selectAllMenuItem, StringTable.Gefvp2KgxB(46546));
			this.selectAllMenuItem.Click += new global::System.EventHandler(this.OnSelectAllMenuClicked);
			this.clearSearchMenuItem.Name = StringTable.Gefvp2KgxB(46574);
			componentResourceManager.ApplyResources(this.clearSearchMenuItem, StringTable.Gefvp2KgxB(46612));
			this.clearSearchMenuItem.Click += new global::System.EventHandler(this.OnSelectButtonClicked);
			this.aboutMenuItem.Name = StringTable.Gefvp2KgxB(46650);
			componentResourceManager.ApplyResources(this.aboutMenuItem, StringTable.Gefvp2KgxB(46698));
			this.aboutMenuItem.Click += new global::System.EventHandler(this.OnSelectFilteredButtonClicked);
			this.invertSelectionMenuItem.Name = StringTable.Gefvp2KgxB(46746);
			componentResourceManager.ApplyResources(this.invertSelectionMenuItem, StringTable.Gefvp2KgxB(46776));
			this.invertSelectionMenuItem.Click += new global::System.EventHandler(this.OnSelectAllCheckBoxClicked);
			this.fifthSeparator.Name = StringTable.Gefvp2KgxB(46806);
			componentResourceManager.ApplyResources(this.fifthSeparator, StringTable.Gefvp2KgxB(46850));
			this.moveUpMenuItem.Name = StringTable.Gefvp2KgxB(46894);
			componentResourceManager.ApplyResources(this.moveUpMenuItem, StringTable.Gefvp2KgxB(46938));
			this.moveUpMenuItem.Click += new global::System.EventHandler(this.OnUnSelectAllMenuClicked);
			this.moveDownMenuItem.Name = StringTable.Gefvp2KgxB(46982);
			componentResourceManager.ApplyResources(this.moveDownMenuItem, StringTable.Gefvp2KgxB(47030));
			this.moveDownMenuItem.Click += new global::System.EventHandler(this.OnUnSelectFilteredButtonClicked);
			this.seventhSeparator.Name = StringTable.Gefvp2KgxB(47078);
			componentResourceManager.ApplyResources(this.seventhSeparator, StringTable.Gefvp2KgxB(47136));
			this.largeIconsMenuItem.Name = StringTable.Gefvp2KgxB(47194);
			componentResourceManager.ApplyResources(this.largeIconsMenuItem, StringTable.Gefvp2KgxB(47234));
			this.largeIconsMenuItem.Click += new global::System.EventHandler(this.OnDownloadClick);
			this.refreshTimer.Tick += new global::System.EventHandler(this.InitializeView);
			this.contextMenu.Name = StringTable.Gefvp2KgxB(47274);
			componentResourceManager.ApplyResources(this.contextMenu, StringTable.Gefvp2KgxB(47306));
			this.contextMenu.Closing += new global::System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.HandleDropDownClosing);
			this.exportDialog.DefaultExt = StringTable.Gefvp2KgxB(47338);
			componentResourceManager.ApplyResources(this.selectAllCheckBox, StringTable.Gefvp2KgxB(47348));
			this.selectAllCheckBox.Name = StringTable.Gefvp2KgxB(47376);
			this.selectAllCheckBox.UseVisualStyleBackColor = true;
			this.selectAllCheckBox.Click += new global::System.EventHandler(this.HandleFilterChanged);
			componentResourceManager.ApplyResources(this.hintLabel, StringTable.Gefvp2KgxB(47404));
			this.hintLabel.Name = StringTable.Gefvp2KgxB(47438);
			componentResourceManager.ApplyResources(this.freeSpaceLabel, StringTable.Gefvp2KgxB(47472));
			this.freeSpaceLabel.BackColor = global::System.Drawing.Color.FromArgb(211, 211, 212);
			this.freeSpaceLabel.Name = StringTable.Gefvp2KgxB(47504);
			componentResourceManager.ApplyResources(this.browseButton, StringTable.Gefvp2KgxB(47536));
			this.browseButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			this.browseButton.Name = StringTable.Gefvp2KgxB(47556);
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new global::System.EventHandler(this.HandleConfirm);
			componentResourceManager.ApplyResources(this.downloadView, StringTable.Gefvp2KgxB(47576));
			this.downloadView.BackColor = global::System.Drawing.SystemColors.Window;
			this.downloadView.Blind = false;
			this.downloadView.CheckingMode = true;
			this.downloadView.ContextMenuStrip = this.itemContextMenu;
			this.downloadView.DisplayProgressInStatus = true;
			this.downloadView.ForeColor = global::System.Drawing.SystemColors.WindowText;
			this.downloadView.HistoryMode = false;
			this.downloadView.ItemBackgroundImage = (global::System.Drawing.Image)componentResourceManager.GetObject(StringTable.Gefvp2KgxB(47598));
			this.downloadView.Name = StringTable.Gefvp2KgxB(47660);
			this.downloadView.Position = 0f;
			this.downloadView.RefreshUpdateOnItemCountChanged = true;
			this.downloadView.TabStop = false;
			this.downloadView.RowAction += new global::System.EventHandler<global::AlnoZa.Controls.Dl2View.RowActionEventArgs>(this.OnActionClick);
			componentResourceManager.ApplyResources(this.searchBox, StringTable.Gefvp2KgxB(47682));
			this.searchBox.BackColor = global::System.Drawing.SystemColors.Window;
			this.searchBox.Name = StringTable.Gefvp2KgxB(47704);
			componentResourceManager.ApplyResources(this.playlistView, StringTable.Gefvp2KgxB(47726));
			this.playlistView.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
			this.playlistView.CheckBoxes = true;
			this.playlistView.Columns.AddRange(new global::System.Windows.Forms.ColumnHeader[]
			{
				this.nameColumn,
				this.sizeColumn,
				this.durationColumn,
				this.statusColumn
			});
			this.playlistView.ContextMenuStrip = this.itemContextMenu;
			this.playlistView.DrawBackgroundImage = true;
			this.playlistView.FullRowSelect = true;
			this.playlistView.Name = StringTable.Gefvp2KgxB(47746);
			this.playlistView.UseCompatibleStateImageBehavior = false;
			this.playlistView.View = global::System.Windows.Forms.View.Details;
			this.playlistView.ColumnClick += new global::System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
			this.playlistView.ItemCheck += new global::System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
			componentResourceManager.ApplyResources(this.nameColumn, StringTable.Gefvp2KgxB(47766));
			componentResourceManager.ApplyResources(this.sizeColumn, StringTable.Gefvp2KgxB(47792));
			componentResourceManager.ApplyResources(this.durationColumn, StringTable.Gefvp2KgxB(47824));
			componentResourceManager.ApplyResources(this.statusColumn, StringTable.Gefvp2KgxB(47848));
			this.AcceptButton = this.browseButton;
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.browseButton;
			componentResourceManager.ApplyResources(this, StringTable.Gefvp2KgxB(47876));
			this.Controls.Add(this.playlistView);
			this.Controls.Add(this.searchBox);
			this.Controls.Add(this.selectAllCheckBox);
			this.Controls.Add(this.hintLabel);
			this.Controls.Add(this.freeSpaceLabel);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.downloadView);
			this.Name = StringTable.Gefvp2KgxB(47890);
			this.ShowInTaskbar = false;
			this.Activated += new global::System.EventHandler(this.OnActivated);
			this.FormClosing += new global::System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
			this.Load += new global::System.EventHandler(this.OnRefreshTimerTick);
			this.Resize += new global::System.EventHandler(this.OnResize);
			this.itemContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
