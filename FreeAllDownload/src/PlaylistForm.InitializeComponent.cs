/*
 * Builds the playlist form's menus, timer, dialog and controls, wires their events to handlers,
 * and applies resources to each while layout is suspended.
 */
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
		/// Layout stays suspended until every control is configured and added, so it resumes and is
		/// performed only once at the end.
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
			this.removeRowsMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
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
				this.removeRowsMenuItem,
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
			this.itemContextMenu.Name = StringTable.GetHiddenString(44774);
			componentResourceManager.ApplyResources(this.itemContextMenu, StringTable.GetHiddenString(44804));
			this.itemContextMenu.Opening += new global::System.ComponentModel.CancelEventHandler(this.ContextMenuOpening);
			this.copyUrlMenuItem.Name = StringTable.GetHiddenString(44834);
			componentResourceManager.ApplyResources(this.copyUrlMenuItem, StringTable.GetHiddenString(44862));
			this.copyUrlMenuItem.Click += new global::System.EventHandler(this.CopyTitles);
			this.copyTitleMenuItem.Name = StringTable.GetHiddenString(44890);
			componentResourceManager.ApplyResources(this.copyTitleMenuItem, StringTable.GetHiddenString(44914));
			this.copyTitleMenuItem.Click += new global::System.EventHandler(this.CopyUrls);
			this.deleteMenuItem2.Name = StringTable.GetHiddenString(44938);
			componentResourceManager.ApplyResources(this.deleteMenuItem2, StringTable.GetHiddenString(44962));
			this.deleteMenuItem2.Click += new global::System.EventHandler(this.OpenSelectedUrls);
			this.firstSeparator.Name = StringTable.GetHiddenString(44986);
			componentResourceManager.ApplyResources(this.firstSeparator, StringTable.GetHiddenString(45026));
			this.openMenuItem.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[]
			{
				this.detailsMenuItem,
				this.sortByNameMenuItem,
				this.propertiesMenuItem,
				this.downloadMenuItem,
				this.readyItemsMenuItem
			});
			this.openMenuItem.Name = StringTable.GetHiddenString(45066);
			componentResourceManager.ApplyResources(this.openMenuItem, StringTable.GetHiddenString(45088));
			this.openMenuItem.DropDownOpening += new global::System.EventHandler(this.OnMenuOpening);
			this.detailsMenuItem.Name = StringTable.GetHiddenString(45110);
			componentResourceManager.ApplyResources(this.detailsMenuItem, StringTable.GetHiddenString(45150));
			this.detailsMenuItem.Click += new global::System.EventHandler(this.OnSortSourceIdClicked);
			this.sortByNameMenuItem.Name = StringTable.GetHiddenString(45190);
			componentResourceManager.ApplyResources(this.sortByNameMenuItem, StringTable.GetHiddenString(45232));
			this.sortByNameMenuItem.Click += new global::System.EventHandler(this.OnSortSourceTitleClicked);
			this.propertiesMenuItem.Name = StringTable.GetHiddenString(45274);
			componentResourceManager.ApplyResources(this.propertiesMenuItem, StringTable.GetHiddenString(45322));
			this.propertiesMenuItem.Click += new global::System.EventHandler(this.OnSortSourceDurationClicked);
			this.downloadMenuItem.Name = StringTable.GetHiddenString(45370);
			componentResourceManager.ApplyResources(this.downloadMenuItem, StringTable.GetHiddenString(45410));
			this.downloadMenuItem.Click += new global::System.EventHandler(this.OnSortSourceSizeClicked);
			this.readyItemsMenuItem.Name = StringTable.GetHiddenString(45450);
			componentResourceManager.ApplyResources(this.readyItemsMenuItem, StringTable.GetHiddenString(45490));
			this.readyItemsMenuItem.Click += new global::System.EventHandler(this.OnSortSourceUploadDateClicked);
			this.fourthSeparator.Name = StringTable.GetHiddenString(45530);
			componentResourceManager.ApplyResources(this.fourthSeparator, StringTable.GetHiddenString(45578));
			this.pauseMenuItem.Name = StringTable.GetHiddenString(45626);
			componentResourceManager.ApplyResources(this.pauseMenuItem, StringTable.GetHiddenString(45644));
			this.pauseMenuItem.Click += new global::System.EventHandler(this.OnJumpToCurrentClick);
			this.ninthSeparator.Name = StringTable.GetHiddenString(45662);
			componentResourceManager.ApplyResources(this.ninthSeparator, StringTable.GetHiddenString(45704));
			this.deleteMenuItem.Name = StringTable.GetHiddenString(45746);
			componentResourceManager.ApplyResources(this.deleteMenuItem, StringTable.GetHiddenString(45776));
			this.deleteMenuItem.Click += new global::System.EventHandler(this.RedownloadSelected);
			this.restartMenuItem.Name = StringTable.GetHiddenString(45806);
			componentResourceManager.ApplyResources(this.restartMenuItem, StringTable.GetHiddenString(45856));
			this.restartMenuItem.Click += new global::System.EventHandler(this.NotifyFailedUrls);
			componentResourceManager.ApplyResources(this.removeRowsMenuItem, StringTable.GetHiddenString(45906));
			this.removeRowsMenuItem.Name = StringTable.GetHiddenString(45928);
			this.removeRowsMenuItem.Click += new global::System.EventHandler(this.RemoveSelectedRows);
			componentResourceManager.ApplyResources(this.cancelMenuItem, StringTable.GetHiddenString(45950));
			this.cancelMenuItem.Name = StringTable.GetHiddenString(45978);
			this.cancelMenuItem.Click += new global::System.EventHandler(this.ReloadItems);
			this.secondSeparator.Name = StringTable.GetHiddenString(46006);
			componentResourceManager.ApplyResources(this.secondSeparator, StringTable.GetHiddenString(46054));
			this.exportMenuItem.Name = StringTable.GetHiddenString(46102);
			componentResourceManager.ApplyResources(this.exportMenuItem, StringTable.GetHiddenString(46132));
			this.exportMenuItem.Click += new global::System.EventHandler(this.OpenSelectedItemFolder);
			this.thirdSeparator.Name = StringTable.GetHiddenString(46162);
			componentResourceManager.ApplyResources(this.thirdSeparator, StringTable.GetHiddenString(46206));
			this.helpMenuItem.Name = StringTable.GetHiddenString(46250);
			componentResourceManager.ApplyResources(this.helpMenuItem, StringTable.GetHiddenString(46290));
			this.helpMenuItem.Click += new global::System.EventHandler(this.ExportSelectedUrls);
			this.sixthSeparator.Name = StringTable.GetHiddenString(46330);
			componentResourceManager.ApplyResources(this.sixthSeparator, StringTable.GetHiddenString(46366));
			this.exitMenuItem.Name = StringTable.GetHiddenString(46402);
			componentResourceManager.ApplyResources(this.exitMenuItem, StringTable.GetHiddenString(46420));
			this.exitMenuItem.Click += new global::System.EventHandler(this.OnVideoItemsRequested);
			this.eighthSeparator.Name = StringTable.GetHiddenString(46438);
			componentResourceManager.ApplyResources(this.eighthSeparator, StringTable.GetHiddenString(46478));
			this.selectAllMenuItem.Name = StringTable.GetHiddenString(46518);
			componentResourceManager.ApplyResources(this.selectAllMenuItem, StringTable.GetHiddenString(46546));
			this.selectAllMenuItem.Click += new global::System.EventHandler(this.OnSelectAllMenuClicked);
			this.clearSearchMenuItem.Name = StringTable.GetHiddenString(46574);
			componentResourceManager.ApplyResources(this.clearSearchMenuItem, StringTable.GetHiddenString(46612));
			this.clearSearchMenuItem.Click += new global::System.EventHandler(this.OnSelectButtonClicked);
			this.aboutMenuItem.Name = StringTable.GetHiddenString(46650);
			componentResourceManager.ApplyResources(this.aboutMenuItem, StringTable.GetHiddenString(46698));
			this.aboutMenuItem.Click += new global::System.EventHandler(this.OnSelectFilteredButtonClicked);
			this.invertSelectionMenuItem.Name = StringTable.GetHiddenString(46746);
			componentResourceManager.ApplyResources(this.invertSelectionMenuItem, StringTable.GetHiddenString(46776));
			this.invertSelectionMenuItem.Click += new global::System.EventHandler(this.OnSelectAllCheckBoxClicked);
			this.fifthSeparator.Name = StringTable.GetHiddenString(46806);
			componentResourceManager.ApplyResources(this.fifthSeparator, StringTable.GetHiddenString(46850));
			this.moveUpMenuItem.Name = StringTable.GetHiddenString(46894);
			componentResourceManager.ApplyResources(this.moveUpMenuItem, StringTable.GetHiddenString(46938));
			this.moveUpMenuItem.Click += new global::System.EventHandler(this.OnUnSelectAllMenuClicked);
			this.moveDownMenuItem.Name = StringTable.GetHiddenString(46982);
			componentResourceManager.ApplyResources(this.moveDownMenuItem, StringTable.GetHiddenString(47030));
			this.moveDownMenuItem.Click += new global::System.EventHandler(this.OnUnSelectFilteredButtonClicked);
			this.seventhSeparator.Name = StringTable.GetHiddenString(47078);
			componentResourceManager.ApplyResources(this.seventhSeparator, StringTable.GetHiddenString(47136));
			this.largeIconsMenuItem.Name = StringTable.GetHiddenString(47194);
			componentResourceManager.ApplyResources(this.largeIconsMenuItem, StringTable.GetHiddenString(47234));
			this.largeIconsMenuItem.Click += new global::System.EventHandler(this.OnDownloadClick);
			this.refreshTimer.Tick += new global::System.EventHandler(this.InitializeView);
			this.contextMenu.Name = StringTable.GetHiddenString(47274);
			componentResourceManager.ApplyResources(this.contextMenu, StringTable.GetHiddenString(47306));
			this.contextMenu.Closing += new global::System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.HandleDropDownClosing);
			this.exportDialog.DefaultExt = StringTable.GetHiddenString(47338);
			componentResourceManager.ApplyResources(this.selectAllCheckBox, StringTable.GetHiddenString(47348));
			this.selectAllCheckBox.Name = StringTable.GetHiddenString(47376);
			this.selectAllCheckBox.UseVisualStyleBackColor = true;
			this.selectAllCheckBox.Click += new global::System.EventHandler(this.HandleFilterChanged);
			componentResourceManager.ApplyResources(this.hintLabel, StringTable.GetHiddenString(47404));
			this.hintLabel.Name = StringTable.GetHiddenString(47438);
			componentResourceManager.ApplyResources(this.freeSpaceLabel, StringTable.GetHiddenString(47472));
			this.freeSpaceLabel.BackColor = global::System.Drawing.Color.FromArgb(211, 211, 212);
			this.freeSpaceLabel.Name = StringTable.GetHiddenString(47504);
			componentResourceManager.ApplyResources(this.browseButton, StringTable.GetHiddenString(47536));
			this.browseButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			this.browseButton.Name = StringTable.GetHiddenString(47556);
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new global::System.EventHandler(this.HandleConfirm);
			componentResourceManager.ApplyResources(this.downloadView, StringTable.GetHiddenString(47576));
			this.downloadView.BackColor = global::System.Drawing.SystemColors.Window;
			this.downloadView.Blind = false;
			this.downloadView.CheckingMode = true;
			this.downloadView.ContextMenuStrip = this.itemContextMenu;
			this.downloadView.DisplayProgressInStatus = true;
			this.downloadView.ForeColor = global::System.Drawing.SystemColors.WindowText;
			this.downloadView.HistoryMode = false;
			this.downloadView.ItemBackgroundImage = (global::System.Drawing.Image)componentResourceManager.GetObject(StringTable.GetHiddenString(47598));
			this.downloadView.Name = StringTable.GetHiddenString(47660);
			this.downloadView.Position = 0f;
			this.downloadView.RefreshUpdateOnItemCountChanged = true;
			this.downloadView.TabStop = false;
			this.downloadView.RowAction += new global::System.EventHandler<global::AlnoZa.Controls.Dl2View.RowActionEventArgs>(this.OnActionClick);
			componentResourceManager.ApplyResources(this.searchBox, StringTable.GetHiddenString(47682));
			this.searchBox.BackColor = global::System.Drawing.SystemColors.Window;
			this.searchBox.Name = StringTable.GetHiddenString(47704);
			componentResourceManager.ApplyResources(this.playlistView, StringTable.GetHiddenString(47726));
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
			this.playlistView.Name = StringTable.GetHiddenString(47746);
			this.playlistView.UseCompatibleStateImageBehavior = false;
			this.playlistView.View = global::System.Windows.Forms.View.Details;
			this.playlistView.ColumnClick += new global::System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
			this.playlistView.ItemCheck += new global::System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
			componentResourceManager.ApplyResources(this.nameColumn, StringTable.GetHiddenString(47766));
			componentResourceManager.ApplyResources(this.sizeColumn, StringTable.GetHiddenString(47792));
			componentResourceManager.ApplyResources(this.durationColumn, StringTable.GetHiddenString(47824));
			componentResourceManager.ApplyResources(this.statusColumn, StringTable.GetHiddenString(47848));
			this.AcceptButton = this.browseButton;
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.browseButton;
			componentResourceManager.ApplyResources(this, StringTable.GetHiddenString(47876));
			this.Controls.Add(this.playlistView);
			this.Controls.Add(this.searchBox);
			this.Controls.Add(this.selectAllCheckBox);
			this.Controls.Add(this.hintLabel);
			this.Controls.Add(this.freeSpaceLabel);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.downloadView);
			this.Name = StringTable.GetHiddenString(47890);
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
