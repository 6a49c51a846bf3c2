/*
 * Covers the plug-in in two ways. One is a full batch run from a copied program folder whose
 * properties file names the plug-in, checked through the lines it leaves in log.txt. The other
 * attaches a plug-in instance to a bare form: Attach builds the cmbPreset and btnPaste controls
 * and calls Init and then DoAction with ModifyForm. The cmbCategory combo the plug-in adds is then
 * compared with the shipped presets.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.YTConverterAppExt;
using Xunit;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// The 001 plug-in: started by the program when its properties name it, and its category rules on a form that
    /// has the controls it looks for.
    /// </summary>
    public class PluginTests
    {
        [Fact]
        public void ProgramNamingThePluginCreatesItAndCallsItsActions()
        {
            // The program is copied so that its properties file can be edited without changing the
            // files in TestEnvironment.ProgramFolder.
            string program = TestEnvironment.NewFolder("program");
            foreach (string file in Directory.GetFiles(TestEnvironment.ProgramFolder))
            {
                File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            }
            string props = Path.Combine(program, PropMan.FileName);
            // The plug-in is named as assembly file and type, separated by a semicolon, in an
            // AppExtender property inserted just before the closing props tag.
            File.WriteAllText(props, File.ReadAllText(props).Replace("</props>",
                "<prop name=\"AppExtender\">AlnoZa.YTConverterAppExt.dll;AlnoZa.YTConverterAppExt.AppExtender</prop></props>"));
            string www = TestEnvironment.NewFolder("www");
            TestEnvironment.MakeMedia(www, "clip.mp4");
            string output = TestEnvironment.NewFolder("out");
            string data = TestEnvironment.NewFolder("data");
            using (var server = new LocalServer(www))
            {
                string log;
                int exit = TestEnvironment.RunProgram("-url " + server.BaseUrl + "clip.mp4 -output " + output + " -exit", data, out log, program);
                Assert.True(exit == 0, log);
            }
            Assert.Single(Directory.GetFiles(output));
            // The program writes log.txt into the data folder given to the run. Each expected line
            // marks one step reached: presets loaded, configuration, and the OnShown and
            // OnAllItemsComplete actions.
            string programLog = File.ReadAllText(Path.Combine(data, "log.txt"));
            Assert.Contains("LoadPresets done within extender", programLog);
            Assert.Contains(AlnoZa.Resources.CommonData.Log.CONFIGURE_EXTENDER, programLog);
            Assert.Contains(AlnoZa.Resources.CommonData.Log.INVOKE_EXTENDER_ACTION + Defs.ACT.OnShown, programLog);
            Assert.Contains(AlnoZa.Resources.CommonData.Log.INVOKE_EXTENDER_ACTION + Defs.ACT.OnAllItemsComplete, programLog);
        }

        private static PresetCollection ShippedPresets()
        {
            PresetCollection presets = new PresetCollection();
            presets.Load(Path.Combine(TestEnvironment.ProgramFolder, "FreeAllDownloadPresets.xml"));
            return presets;
        }

        /// <summary>A form with the plug-in's preset combo and paste button, handed to the plug-in as the program does.</summary>
        private static Form Attach(PresetCollection presets, PropsProvider settings)
        {
            Form form = new Form();
            // Fixed Left positions let the test check where the plug-in places its own combo
            // relative to these two.
            form.Controls.Add(new ComboBox { Name = "cmbPreset", Left = 300 });
            form.Controls.Add(new Button { Name = "btnPaste", Left = 10, Width = 80 });
            AppExtender extender = new AppExtender();
            // Init receives the form and the settings first, and then ModifyForm is performed with
            // the presets, in the same order the program uses.
            extender.Init(Logger.GetLogger("plugin"), form, null, settings, null, null);
            extender.DoAction(Defs.ACT.ModifyForm, form, presets, null);
            return form;
        }

        private static string[] PresetNames(Form form)
        {
            return ((ComboBox)form.Controls["cmbPreset"]).Items.Cast<ComboBoxItem<CustomListItem<CustomListItemRow>>>()
                .Select(item => ((Preset)item.Value.Object).Name).ToArray();
        }

        private static string[] NamesIn(PresetCollection presets, int category)
        {
            return presets.Presets.Where(p => p.Category == presets.Categories[category]).Select(p => p.Name).ToArray();
        }

        [Fact]
        public void CategoriesComeFromThePresetsAndPickingOneFiltersThePresets()
        {
            PresetCollection presets = ShippedPresets();
            PropsProvider settings = new PropsProvider(null);
            Form form = Attach(presets, settings);
            ComboBox categories = (ComboBox)form.Controls["cmbCategory"];
            // The category combo lists the collection's categories in order and starts on the
            // first one, and the preset combo then shows only the presets of that category.
            Assert.Equal(presets.Categories, categories.Items.Cast<string>());
            Assert.Equal(0, categories.SelectedIndex);
            Assert.Equal(NamesIn(presets, 0), PresetNames(form));
            // Placed between the paste button and the preset combo, which was narrowed and moved right.
            Assert.Equal(105, categories.Left);
            Assert.Equal(417 - 105 - 10, categories.Width);

            // Changing the selection stores the new index as the Category setting and refills the
            // preset combo with the presets of category 1.
            categories.SelectedIndex = 1;
            Assert.Equal(1, settings.get<int>(Defs.PN.Category.ToString(), -1));
            Assert.Equal(NamesIn(presets, 1), PresetNames(form));
        }

        [Fact]
        public void StoredIndexesPastTheEndFallBackToTheFirst()
        {
            PresetCollection presets = ShippedPresets();
            PropsProvider settings = new PropsProvider(null);
            // Categories.Count is one past the last valid category index. Preset 9 is likewise
            // expected to be out of range, and both must fall back to index 0.
            settings.set(Defs.PN.Category.ToString(), presets.Categories.Count);
            settings.set(Defs.PN.Preset.ToString(), 9);
            Form form = Attach(presets, settings);
            Assert.Equal(0, ((ComboBox)form.Controls["cmbCategory"]).SelectedIndex);
            ComboBox presetCombo = (ComboBox)form.Controls["cmbPreset"];
            Assert.Equal(0, presetCombo.SelectedIndex);
        }
    }
}
