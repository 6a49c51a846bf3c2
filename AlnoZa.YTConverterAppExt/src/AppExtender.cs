/*
 * Adds a category drop-down to a host main form, next to the existing preset drop-down, and
 * filters the preset list by the chosen category. Init stores the log, form and property provider,
 * hooks SizeChanged and narrows and shifts the preset combo. The category combo is created once,
 * when the host sends LoadSettings through DoAction. Choosing a category saves its index through
 * the provider and rebuilds the preset items from presets whose Category string matches.
 * Exceptions thrown while handling an action are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Resources;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.Resources;
using AlnoZa.Controls;
using AlnoZa.Presets;
using ACT = AlnoZa.AppFxApi.Defs.ACT;
using PN = AlnoZa.AppFxApi.Defs.PN;
namespace AlnoZa.YTConverterAppExt
{
	public class AppExtender : IAppExtender
	{
		#region Member Variables

		/// <summary>
		/// Static, so it is shared by every instance; Init sets it, and each method logs through
		/// it, so Init must run first.
		/// </summary>
		protected static ILogWriter Log;
		protected Form parentMainForm;
		protected IPropsCache propsCache;
		protected PropsProvider provider;
		/// <summary>
		/// Guards ModifyForm so the category combo is added only once, even if LoadSettings arrives
		/// repeatedly.
		/// </summary>
		protected bool firstTimeModifyFormCall;
		protected ComboBox cmbCategory;
		protected ComboBox cmbPreset;
		protected Button btnPaste;

		protected PresetCollection presets;

		#endregion

		#region Constructors

		public AppExtender ()
		{
			firstTimeModifyFormCall = true;
		}

		#endregion

		#region IAppExtender Members

		public virtual void Init (
			ILogWriter log,
			Form mainForm,
			ILocalizedFormList locMgr,
			IPropsCache propsCacheAndProvider,
			IPropMan propman,
			string regKey)
		{
			Log = log;

			Log.Debug (CommonData.Log.CONFIGURE_EXTENDER);

			parentMainForm = mainForm;

			propsCache = propsCacheAndProvider;
			// The same object seen as a PropsProvider; it stores the Category and Preset indexes.
			provider = propsCacheAndProvider as PropsProvider;

			parentMainForm.SizeChanged += new EventHandler (MainFormSizeChanged);

			PrepareControls ();

			Log.Debug (CommonData.Log.EXTENDER_CONFIG_FINISHED);
		}

		/// <summary>
		/// Keeps the category combo level with the preset combo; cmbCategory stays null until
		/// ModifyForm runs, hence the check.
		/// </summary>
		void MainFormSizeChanged (object sender, EventArgs e)
		{
			// Переносим combo категорий на свое место при смене размеров окна.
			if (cmbCategory != null)
			{
				this.cmbCategory.Top = this.cmbPreset.Top;
			}
		}

		private void PrepareControls ()
		{
			Control.ControlCollection parentControls = this.parentMainForm.Controls;

			Log.Debug (CommonData.Log.MODIFYING_FORM);

			this.cmbPreset = parentControls["cmbPreset"] as ComboBox;
			// Frees space to the left of the preset combo; ModifyForm sizes the category combo
			// from this new Left, so PrepareControls must run before it.
			this.cmbPreset.Width = 325;
			this.cmbPreset.Left += 117;

			btnPaste = parentControls["btnPaste"] as Button;

			Log.Debug (CommonData.Log.MODIFYING_FORM_FINISHED);
		}

		protected virtual void ModifyForm ()
		{
			Control.ControlCollection parentControls = this.parentMainForm.Controls;

			if (this.firstTimeModifyFormCall == false)
			{
				return;
			}

			firstTimeModifyFormCall = false;

			this.cmbCategory = new ComboBox ();
			this.cmbCategory.Name = CommonData.Common.PNL_CATEGORY;
			// Fills the gap between the paste button and the preset combo: with paste Left 100 and
			// Width 80, and preset Left 400, the category combo gets Left 195 and Width 400 - 195
			// - 10 = 195.
			this.cmbCategory.Left = this.btnPaste.Left + this.btnPaste.Width + 15;
			this.cmbCategory.Top = this.cmbPreset.Top;

			// Размер может меняться в зависимости от размеров combo пресетов!
			cmbCategory.Width = cmbPreset.Left - cmbCategory.Left - 10;

			this.cmbCategory.Anchor = AnchorStyles.None;
			this.cmbCategory.DropDownStyle = ComboBoxStyle.DropDownList;

			// Subscribed before ReloadCategories so that setting SelectedIndex there saves the
			// index and loads the matching presets.
			this.cmbCategory.SelectedIndexChanged += new EventHandler (cmbCategory_SelectedIndexChanged);

			parentControls.Add (this.cmbCategory);

			// If LoadSettings supplied no PresetCollection, the category list stays empty.
			if (null != this.presets)
			{
				ReloadCategories ();
			}
		}

		void cmbCategory_SelectedIndexChanged (object sender, EventArgs e)
		{
			provider.set (PN.Category.ToString (), this.cmbCategory.SelectedIndex);
			ReloadPresets (this.cmbCategory.SelectedIndex);
		}

		private void ReloadCategories ()
		{
			int selectedIndex;

			if (Log.IsTraceEnabled)
			{
				Log.Trace (CommonData.Log.RELOADING_CATEGORIES);
			}

			// Names are looked up in resources of the assembly that holds CommonData; a name
			// without a translation is shown as is. Items keep the order of presets.Categories, so
			// a combo index is also an index into Categories.
			ResourceManager mgr = new ResourceManager (CommonData.Common.RESOURCE_CATEGORIES_NAME,
			                                Assembly.GetAssembly (typeof (CommonData)));

			this.cmbCategory.Items.Clear ();

			foreach (string category in this.presets.Categories)
			{
				string categoryLocalized = mgr.GetString (category);

				this.cmbCategory.Items.Add (string.IsNullOrEmpty(categoryLocalized) ? category : categoryLocalized);
			}

			// The saved index, or the current SelectedIndex when nothing is stored.
			int lastSelectedCategory = this.provider.get<int> (PN.Category.ToString (), this.cmbCategory.SelectedIndex);

			selectedIndex = 0;

			if (this.cmbCategory.Items.Count > 0)
			{
				// With 3 categories, a saved 2 is kept but a saved 5 becomes 0; with no categories
				// the selection is -1.
				if (lastSelectedCategory != -1 && lastSelectedCategory <= (this.cmbCategory.Items.Count - 1))
				{
					selectedIndex = lastSelectedCategory;
				}
			}
			else
			{
				selectedIndex = -1;
			}

			// A change of index raises SelectedIndexChanged, which saves the index and reloads the
			// presets.
			this.cmbCategory.SelectedIndex = selectedIndex;
		}

		private void ReloadPresets (int selectedCategory)
		{

			int selectedPreset;

			if (Log.IsTraceEnabled)
			{
				Log.Trace (CommonData.Log.RELOADING_PRESETS);
			}

			// -1 means no category, so every preset is listed, the first one is selected and the
			// combo is enabled again.
			if (selectedCategory == -1)
			{
				SetPresetComboItems (GuiLib.CreateCustomItemsList (presets.Presets));

				if (this.cmbPreset.Items.Count > 0)
				{
					this.cmbPreset.SelectedIndex = 0;
				}

				this.cmbPreset.Enabled = true;

				return;
			}

			// The saved value is a position in the filtered list shown in the combo, not in the
			// full collection.
			selectedPreset = this.provider.get<int> (PN.Preset.ToString (), presets.DefaultPreset);

			// Reads the combo's current index rather than the parameter; both callers pass that
			// same value.
			IList<Preset> selectedPresets = GetPresetsInCategory (this.cmbCategory.SelectedIndex);

			SetPresetComboItems (GuiLib.CreateCustomItemsList (selectedPresets));

			SelectPresetWithCheck (selectedPreset);
		}

		public void SetPresetComboItems (IList<CustomListItem<CustomListItemRow>> items)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace (CommonData.Log.SET_PRESETS_ITEMS);
			}

			this.cmbPreset.Items.Clear ();

			foreach (CustomListItem<CustomListItemRow> item in items)
			{
				// Each entry wraps the list item and shows the text of its first row.
				this.cmbPreset.Items.Add (new ComboBoxItem<CustomListItem<CustomListItemRow>>(item, item[0].Text));
			}
		}

		private void SelectPresetWithCheck (int selectedPreset)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace (CommonData.Log.SELECTING_PRESET);
			}

			// Out-of-range values fall back to the first item: with 4 items a saved 6 selects 0.
			// With no items the selection is left unchanged.
			if (selectedPreset > -1 && selectedPreset < this.cmbPreset.Items.Count)
			{
				this.cmbPreset.SelectedIndex = selectedPreset;

				return;
			}

			if (this.cmbPreset.Items.Count <= 0)
			{
				return;
			}

			this.cmbPreset.SelectedIndex = 0;
		}

		private IList<Preset> GetPresetsInCategory (int category)
		{
			if (Log.IsTraceEnabled)
			{
				Log.Trace (CommonData.Log.FILTERING_PRESETS);
			}

			// Out-of-range indexes use the first category. Matching compares the exact strings.
			if (category < 0 || category >= this.cmbCategory.Items.Count)
			{
				category = 0;
			}

			IList<Preset> outputPresets = new List<Preset>();

			string selectedCategory = this.presets.Categories[category];

			foreach (Preset preset in this.presets.Presets)
			{
				if (preset.Category == selectedCategory)
				{
					outputPresets.Add (preset);
				}
			}

			return outputPresets;

		}

		public virtual object DoAction (string action, Form form, object obj1, object obj2, object obj3 = null)
		{
			// Turns the action name into an ACT value and hands it to the typed overload.
			return DoAction (Helper<ACT>.StringToEnum (action), form, obj1, obj2, null);
		}

		/// <summary>
		///  Invokes AppExtender actions. Called by MainForm to notify AppExtender about the
		///  current application state.
		/// </summary>
		/// <param name="action">Any ACT value</param>
		/// <param name="form">Unused.</param>
		/// <param name="obj1">Action-specific object</param>
		/// <param name="obj2">Action-specific object</param>
		/// <param name="obj3">Action-specific object</param>
		public virtual object DoAction (ACT action,
		                                Form form,
		                                object obj1,
		                                object obj2,
		                                object obj3 = null)
		{
			object retVal;

			if (Log.IsInfoEnabled)
			{
				Log.Info (CommonData.Log.INVOKE_EXTENDER_ACTION + action + CommonData.Log.INVOKE_EXTENDER_ACTION_2);
			}

			retVal = null;

			try
			{
				// Only LoadSettings, PresetCollectionChanged, ToggleMatchAccount and
				// ShowMatchingAccount change anything. The result is always null.
				switch (action)
				{
				case ACT.Id:
				case ACT.Description:
				case ACT.Configure:
				case ACT.DefaultSettings:
				case ACT.UnloadSettings:
				case ACT.SaveSettings:
					break;

				case ACT.LoadSettings:
					presets = obj1 as PresetCollection;
					// cmbCategory is null until this runs, so actions that touch it before
					// LoadSettings fail and are logged below.
					ModifyForm ();
					break;

				case ACT.PresetCollectionChanged:
					presets = obj1 as PresetCollection;
					ReloadPresets (this.cmbCategory.SelectedIndex);
					break;

				case ACT.PersistPresets:
					break;

				case ACT.Reload:
					break;

				case ACT.ToggleMatchAccount:
					// The category combo follows the preset combo's enabled state.
					this.cmbCategory.Enabled = this.cmbPreset.Enabled;
					break;

				case ACT.ShowMatchingAccount:
					this.cmbCategory.Top = this.cmbPreset.Top;
					ReloadCategories ();
					break;

				case ACT.SortCategoriesByRelevance:
					break;

				case ACT.CurPresetChanged:
					break;

				case ACT.PrefsMatchModeChanged:
					break;
				}
			}
			catch (Exception e)
			{
				// Only the message is logged, and the caller gets null.
				Log.Error (CommonData.Log.EXTENDER_ACTION_EXCEPTION + e.Message);
			}

			return retVal;
		}

		/// <summary>
		/// Returns a specific value by its element's name.
		/// </summary>
		/// <param name="name">Name of the element.</param>
		public virtual object Get (string name)
		{
			// No names are supported; every call returns null.
			return null;
		}

		/// <summary>
		/// Returns a specific value by its element's name.
		/// </summary>
		/// <param name="name">Name of the element.</param>
		public virtual object Get (PN name)
		{
			return null;
		}

		#endregion
	}
}
