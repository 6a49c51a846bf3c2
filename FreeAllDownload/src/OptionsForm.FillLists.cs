/*
 * Fills and arranges the option form's lists, combo boxes and hint labels, using text and image
 * names read from StringTable by number. InitializeListItems builds the preset list items and
 * positions the hint labels around PresetListView, then hooks UpdateHintColors to its focus
 * events. FillNamedValues and FillAdvancedVideoPresets rebuild their combos from NamedValues,
 * AvailablePresets and the settings held in provider, keeping or clamping the selection.
 * LayoutControls places inputs to the right of their labels, so it depends on the label widths
 * already being set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public partial class OptionsForm : OptionsFormBase
	{
		#region Error control




		#endregion
		#region Design time

		/// <summary>
		/// Read-only aliases give designer controls role names; layout code uses them as anchors.
		/// </summary>
		private CheckBox LeadingOptionCheck => secondOptionCheck;
		private Label ThreadCountLabel => generalLabel1;
		#endregion
		#region Content lists

		#endregion

		#region Item declarations


		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeListItems()
		{
			AddButton.ImageNorm = LoadImage(StringTable.Get(48830));
			AddButton.ImageOver = LoadImage(StringTable.Get(48842));
			RemoveButton.ImageNorm = LoadImage(StringTable.Get(48864));
			RemoveButton.ImageOver = LoadImage(StringTable.Get(48872));
			PrimaryIconButton.ImageNorm = LoadImage(StringTable.Get(48890));

			PresetListView.Items.Clear();
			PresetListView.Enter += new System.EventHandler(UpdateHintColors);
			PresetListView.Leave += new System.EventHandler(UpdateHintColors);

			// Items are created in the order First, Second, Fifth, Sixth, Fourth, Third, and this
			// method does not insert them into PresetListView.
			FirstOptionItem = new System.Windows.Forms.ListViewItem(GetFirstItemText());
			SetItemKey(FirstOptionItem, StringTable.Get(48922));
			SecondOptionItem = new System.Windows.Forms.ListViewItem(GetSecondItemText());
			SetItemKey(SecondOptionItem, StringTable.Get(48948));
			FifthOptionItem = new System.Windows.Forms.ListViewItem(GetFifthItemText());
			SetItemKey(FifthOptionItem, StringTable.Get(48966));
			SixthOptionItem = new System.Windows.Forms.ListViewItem(GetSixthItemText());
			SetItemKey(SixthOptionItem, StringTable.Get(48986));
			FourthOptionItem = new System.Windows.Forms.ListViewItem(GetFourthItemText());
			SetItemKey(FourthOptionItem, StringTable.Get(49030));
			ThirdOptionItem = new System.Windows.Forms.ListViewItem(GetThirdItemText());
			SetItemKey(ThirdOptionItem, StringTable.Get(49062));

			// Each Tag records the item's number in the sequence First through Sixth, so it stays
			// apart from creation order.
			FirstOptionItem.Tag = 0;
			SecondOptionItem.Tag = 1;
			FifthOptionItem.Tag = 4;
			SixthOptionItem.Tag = 5;
			FourthOptionItem.Tag = 2;
			ThirdOptionItem.Tag = 3;

			ThirdHintLabel.Location = PresetListView.Location;
			SecondHintLabel.Location = new System.Drawing.Point(PresetListView.Left, PresetListView.Top + PresetListView.Height - 1);
			FirstHintLabel.Location = PresetListView.Location;
			ListHintLabel.Location = new System.Drawing.Point(PresetListView.Left + PresetListView.Width - 1, PresetListView.Top);
			// Called once directly so the labels are coloured before the list first gains or loses
			// focus.
			UpdateHintColors(PresetListView, null);

			ToolTipHelper.SetToolTip(VerboseCheck, GetVerboseToolTipText());
			// Lifting the upper bound to decimal.MaxValue means PriorityUpDown accepts any large
			// value.
			PriorityUpDown.Maximum = decimal.MaxValue;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHintColors(object sender, System.EventArgs e)
		{
			// The colours are fixed per label and do not depend on sender or focus state, so Enter
			// and Leave produce the same result.
			SetLabelColor(ThirdHintLabel, HighlightColor);
			SetLabelColor(SecondHintLabel, DisabledColor);
			SetLabelColor(FirstHintLabel, DefaultTextColor);
			SetLabelColor(ListHintLabel, DefaultTextColor);
		}

		/// <summary>
		/// This function is responsible for visual design adaptation.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LayoutControls()
		{
			// Each input sits right of its anchor plus a gap; for a label at Left 12 and Width 80
			// with gap 20, the input moves to 112.
			FirstOptionCheck.Left = LeadingOptionCheck.Left + LeadingOptionCheck.Width + 30;
			RetryCountUpDown.Left = RetryCountLabel.Left + RetryCountLabel.Width + 20;
			ThreadCountUpDown.Left = ThreadCountLabel.Left + ThreadCountLabel.Width + 20;
			BufferSizeUpDown.Left = BufferEnabledCheck.Left + BufferEnabledCheck.Width + 20;
			ThemeCombo.Left = ThemeLabel.Left + ThemeLabel.Width + 10;
			CancelButton.Width = 186;
			ConfirmButton.Width = 186;
			TimeoutUpDown.Left = TimeoutLabel.Left + TimeoutLabel.Width + 24;
			// Runs after the placements and button widths above are set.
			ApplyActivationLayout();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FillNamedValues()
		{
			// The old index is kept before Clear so it can be restored when it still fits.
			int selectedIndex = PresetCombo.SelectedIndex;
			PresetCombo.Items.Clear();
			foreach (KeyValuePair<string, string> pair in NamedValues)
			{
				// NamedStr keeps the key separately while the shown text joins key, a separator,
				// the value and a closing string.
				PresetCombo.Items.Add(new NamedStr(pair.Key, pair.Key + StringTable.Get(49090) + pair.Value + StringTable.Get(49098)));
			}
			int count = PresetCombo.Items.Count;
			// Old index 1 with 5 items stays 1; old index 3 with 2 items becomes 0; an empty list
			// gets -1 (no selection).
			PresetCombo.SelectedIndex = selectedIndex > 0 && count > selectedIndex ? selectedIndex : count > 0 ? 0 : -1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadDateFormat()
		{
			string dateFormat = provider.@get<string>(Main.PropertyNames.DateFormat.ToString(), Main.DEFAULT_DATE_FORMAT);
			DateFormatCombo.Items.Clear();
			DateFormatCombo.Items.AddRange(DateFormats);
			int index = DateFormatCombo.Items.IndexOf(dateFormat);
			if (index < 0)
			{
				// An unknown saved format falls back to the default; if the default is not listed
				// either, index stays -1.
				index = DateFormatCombo.Items.IndexOf(Main.DEFAULT_DATE_FORMAT);
			}
			DateFormatCombo.SelectedIndex = index;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string FormatPresetTitle(Preset preset)
		{
			string name = preset.Name;
			// The table string is a format with the name and description as arguments 0 and 1.
			string title = string.Format(StringTable.Get(49104), name, preset.Description);
			return title;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FillCodecOptions()
		{
			CodecCombo.Items.Clear();
			CodecCombo.Items.Add(GetFirstCodecName());
			CodecCombo.Items.Add(GetSecondCodecName());
			CodecCombo.Items.Add(GetThirdCodecName());
			// Index 2 selects the third codec, and disabling the combo stops the user changing it.
			CodecCombo.SelectedIndex = 2;
			CodecCombo.Enabled = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FillAdvancedVideoPresets()
		{
			// Returning early leaves QualityCombo's existing items untouched.
			if (AvailablePresets == null || provider == null)
			{
				return;
			}

			QualityCombo.Items.Clear();
			ResourceManager resources = new ResourceManager(StringTable.Get(49128), typeof(CommonData).Assembly);

			foreach (Preset preset in AvailablePresets)
			{
				// Presets of this category are skipped only once a last preset index above zero
				// has been saved.
				if (preset.Category.ToString() == StringTable.Get(49198)
					&& provider.getInt(Defs.PN.LastPresetIndex.ToString()) > 0)
				{
					continue;
				}

				// A missing resource set is caught and, like an empty title, falls back to the raw
				// preset name.
				string title = null; try { title = resources.GetString(preset.Name); } catch (MissingManifestResourceException) { }
				QualityCombo.Items.Add(string.IsNullOrEmpty(title) ? preset.Name : title);
			}

			int quality = provider.getInt(Defs.PN.DesiredVideoQuality.ToString());
			int count = QualityCombo.Items.Count;
			// Saved quality 2 with 4 items selects 2; quality 7 with 4 items selects 0; no items
			// gives -1.
			QualityCombo.SelectedIndex = count > 0 && quality < count ? quality : count > 0 ? 0 : -1;
		}

		#region Overriden methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override System.Windows.Forms.ComboBox GetLanguageCombo()
		{
			// Lets the base class find this form's language and log-level combos without knowing
			// their names.
			return LanguageCombo;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override System.Windows.Forms.ComboBox GetLogLevelCombo()
		{
			return LogLevelCombo;
		}

		#endregion
	}
}
