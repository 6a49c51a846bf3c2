using System.Windows.Forms;
using AlnoZa.AppFxApi;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class ProgramStartTests
    {
        [Fact]
        public void MainWindowStartsWithItsMenusAndCloses()
        {
            MainHarness.Run(h =>
            {
                Assert.True(h.Main.Visible);
                MenuStrip menu = h.Field<MenuStrip>("mainMenuStrip");
                Assert.True(menu.Items.Count > 0);
                // Init ran: settings and presets are there, and nothing is activated.
                Assert.False(h.Settings.getBool(Defs.PN.IsActivated.ToString()));
                Assert.True(h.Field<AlnoZa.Presets.PresetCollection>("presetCollection").Presets.Count > 0);
                ComboBox combo = h.Field<ComboBox>("presetComboBox");
                Assert.True(combo.Items.Count > 1);
                // The shipped properties name no plug-in: the program fills its own preset combo.
                Assert.IsType<DummyExtender>(h.Field<IAppExtender>("appExtender"));
            });
        }
    }
}
