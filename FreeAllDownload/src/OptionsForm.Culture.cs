using System;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;

namespace FreeAllDownload {
public partial class OptionsForm : OptionsFormBase
{
	public override void SetCulture(string culture)
	{
		base.SetCulture(culture);
		InitSeparatorMap();
		this.FillNamedValues();
		this.LoadProxySettings();
		this.LoadDateFormat();
		this.LoadClearHistory();
		this.LoadCookiePolicy();
		this.LoadUpdateSettings();
		if(this.provider != null)
		{
			this.SetupLinkLabels();
		}
		this.infoLabel.Text = this.parent.Text;
		this.PrimaryIconButton.AdjustSize();
		if(!this.initializer.Initialized)
		{
			this.initializer.Init(this);
		}
		if(this.initializer.Initialized)
		{
			this.initializer.AdjustOnDpiChange();
		}
		this.LayoutM3uControls(!string.Equals(culture, StringTable.GetString(49208)));
		// Detach the check handler while the list is read and rebuilt, so clearing and re-adding
		// items does not run HandleItemChecked; it is attached again at the end.
		this.PresetListView.ItemChecked -= new ItemCheckedEventHandler(this.HandleItemChecked);
		string e = "";
		foreach(ListViewItem m in this.PresetListView.Items)
		{
			if(m.Tag != null)
			{
				// Collects the current order as the NamePart numbers of the tagged items, joined
				// by the separator string; for example, tags 0, 1 and 4 give "0", separator, "1",
				// separator, "4".
				e = e + (!string.IsNullOrEmpty(e) ? StringTable.GetString(63058) : "") + (int)m.Tag;
			}
		}
		this.BuildFileName(e);
		foreach(ListViewItem o in this.PresetListView.Items)
		{
			// BuildFileName has just refreshed the template items, so each rebuilt item takes its
			// text from the template that matches its tag.
			switch((OptionsForm.NamePart)o.Tag)
			{
				case OptionsForm.NamePart.Title:
					o.Text = this.SecondOptionItem.Text;
					break;
				case OptionsForm.NamePart.Author:
					o.Text = this.FifthOptionItem.Text;
					break;
				case OptionsForm.NamePart.ResolutionStandard:
					o.Text = this.SixthOptionItem.Text;
					break;
				case OptionsForm.NamePart.DownloadDate:
					o.Text = this.FourthOptionItem.Text;
					break;
				case OptionsForm.NamePart.Numbering:
					o.Text = this.FirstOptionItem.Text;
					break;
				case OptionsForm.NamePart.UploadDate:
					o.Text = this.ThirdOptionItem.Text;
					break;
			}
		}
		this.PresetListView.ItemChecked += new ItemCheckedEventHandler(this.HandleItemChecked);
	}

	/// <summary>
	/// Reloads the same settings groups as SetCulture, minus the date format, plus the video-site
	/// combo, with a debug line before and after.
	/// </summary>
	public override void BeforeSetControlValues()
	{
		OptionsForm.log.Debug(StringTable.GetString(49224));
		this.FillNamedValues();
		this.LoadProxySettings();
		this.LoadClearHistory();
		this.InitVideoSiteCombo();
		this.LoadCookiePolicy();
		this.LoadUpdateSettings();
		OptionsForm.log.Debug(StringTable.GetString(49280));
	}
	
	/// <summary>
	/// Rebuilds the preset list from a separator-joined order string, adding a clone of each part's
	/// template item after refreshing that template's text.
	/// </summary>
	private void BuildFileName(string e)
	{
		this.PresetListView.BeginUpdate();
		this.PresetListView.Items.Clear();
		// Each character of the separator string splits the text, and empty pieces are dropped, so
		// an empty order string gives no entries.
		string[] array3 = e.Split(StringTable.GetString(63058).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		string[] array4;
		// Any count other than six, including zero, falls back to the default order 0, 1, 4, 5, 2,
		// 3.
		if (array3.Length == 6)
		{
			array4 = array3;
		}
		else
		{
			string[] array = new string[6];
			array[0] = "0";
			array[1] = "1";
			array[2] = "4";
			array[3] = "5";
			array[4] = "2";
			array[5] = "3";
			array4 = array;
		}
		for (int j = 0; j < 6; j++)
		{
			try
			{
				// An entry that fails to parse throws, and the empty catch skips only that slot. A
				// number matching none of the six parts adds nothing.
				int localNamePartValue = int.Parse(array4[j]);
				OptionsForm.NamePart namePart = (OptionsForm.NamePart) localNamePartValue;
				if(namePart == OptionsForm.NamePart.ResolutionStandard)
				{
					this.SixthOptionItem.Text = this.GetResolutionStandardText();
					this.PresetListView.Items.Add(this.SixthOptionItem.Clone() as ListViewItem);
				}
				else if(namePart == OptionsForm.NamePart.Author)
				{
					this.FifthOptionItem.Text = this.GetAuthorText();
					this.PresetListView.Items.Add(this.FifthOptionItem.Clone() as ListViewItem);
				}
				else if(namePart == OptionsForm.NamePart.Numbering)
				{
					this.FirstOptionItem.Text = this.GetNumberingText();
					this.PresetListView.Items.Add(this.FirstOptionItem.Clone() as ListViewItem);
				}
				else if(namePart == OptionsForm.NamePart.UploadDate)
				{
					this.ThirdOptionItem.Text = this.GetUploadDateText();
					this.PresetListView.Items.Add(this.ThirdOptionItem.Clone() as ListViewItem);
				}
				else if(namePart == OptionsForm.NamePart.DownloadDate)
				{
					this.FourthOptionItem.Text = this.GetDownloadDateText();
					this.PresetListView.Items.Add(this.FourthOptionItem.Clone() as ListViewItem);
				}
				else if(namePart == OptionsForm.NamePart.Title)
				{
					this.SecondOptionItem.Text = this.GetTitleText();
					this.PresetListView.Items.Add(this.SecondOptionItem.Clone() as ListViewItem);
				}
			}
			catch(Exception) {}
		}
		this.PresetListView.EndUpdate();
	}
}
}
