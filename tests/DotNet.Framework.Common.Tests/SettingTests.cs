/*
 * Tests for SettingHelper, which reads typed values and named groups from the settings files
 * beside the test binaries, and for the layout readers PrintSettingUtil and ReportSettingUtil.
 * Some tests rewrite those files or reset the loader's static state and then restore them. They
 * depend on the assembly-wide ban on parallel tests, since every test here reads the same files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web.UI.WebControls;
using Xunit;

namespace DotNet.Framework.Common.Tests {
    public class SettingHelperTests {
        [Fact]
        public void GetValueByReadsTypedSettingsAndTheFirstOfARepeatedKey() {
            // Values are converted to the requested type: an int, a bool and a string.
            Assert.Equal(20, SettingHelper.GetValueBy<int>("pageSize"));
            Assert.True(SettingHelper.GetValueBy<bool>("enabled"));
            Assert.Equal("Demo", SettingHelper.GetValueBy<string>("siteName"));
            // Four entries are expected from the loaded settings.
            Assert.Equal(4, SettingHelper.LoadConfigs().Count);
            // TryGet also converts, here to long.
            Assert.True(SettingHelper.TryGet("pageSize", out long size));
            Assert.Equal(20L, size);
        }

        [Fact]
        public void AMissingKeyThrowsDefaultsOrGivesFalse() {
            // The one-argument form throws a plain Exception for a missing key. The two-argument
            // form returns the default instead, also when the stored value, "Demo", cannot be
            // converted to the default's type.
            Assert.Throws<Exception>(() => SettingHelper.GetValueBy<string>("nope"));
            Assert.Equal("x", SettingHelper.GetValueBy("nope", "x"));
            Assert.Equal(7, SettingHelper.GetValueBy("siteName", 7));
            // TryGet gives false and leaves the out value at its type's default.
            Assert.False(SettingHelper.TryGet("nope", out int none));
            Assert.Equal(0, none);
        }

        [Fact]
        public void AChangedSettingsFileIsReadAgain() {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
            string text = File.ReadAllText(path);
            Assert.Equal(20, SettingHelper.GetValueBy<int>("pageSize"));
            try {
                // Writes pageSize 30 and then polls up to 100 times at 100 ms, because the new
                // value is not seen at once after the write; finally puts the original text back
                // whatever the outcome.
                File.WriteAllText(path, text.Replace("\"20\"", "\"30\""));
                for(int i = 0; i < 100 && SettingHelper.GetValueBy<int>("pageSize") == 20; i++) {
                    Thread.Sleep(100);
                }
                Assert.Equal(30, SettingHelper.GetValueBy<int>("pageSize"));
            } finally {
                File.WriteAllText(path, text);
            }
        }

        [Fact]
        public void AFrameworkFileThatFailedToLoadIsLoadedOnTheNextCall() {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "framework.xml");
            // As on first use: nothing loaded from the framework file yet.
            typeof(SettingHelper).Assembly.GetType("DotNet.Framework.Common.FrameworkConfig")
                .GetField("dicSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // With the framework file moved away, the read fails with an IOException. After the
            // file is back, the same call must load it and give 20, so a failed load is not kept.
            File.Move(path, path + ".away");
            try {
                Assert.ThrowsAny<IOException>(() => SettingHelper.GetValueBy<int>("pageSize"));
            } finally {
                File.Move(path + ".away", path);
            }
            Assert.Equal(20, SettingHelper.GetValueBy<int>("pageSize"));
        }

        [Fact]
        public void GetMoreConfigGivesAGroupByItsNameInAnyCase() {
            // Group names match regardless of case, and each group maps a value to its text.
            var status = SettingHelper.GetMoreConfig("STATUS");
            Assert.Equal(2, status.Count);
            Assert.Equal("Draft", status["0"]);
            Assert.Equal("Published", status["1"]);
            Assert.Equal("Red", SettingHelper.GetMoreConfigName("Color", "r"));
            // An unknown value in a known group, or any value in an unknown group, gives ""; an
            // unknown group gives an empty map.
            Assert.Equal("", SettingHelper.GetMoreConfigName("status", "9"));
            Assert.Equal("", SettingHelper.GetMoreConfigName("size", "1"));
            Assert.Empty(SettingHelper.GetMoreConfig("size"));
        }

        [Fact]
        public void BindFillsListControlsAndSelectsTheDefault() {
            var checks = new CheckBoxList();
            // The third argument selects the item whose value is "1".
            SettingHelper.BindCheckBoxList(checks, "Status", "1");
            Assert.Equal(2, checks.Items.Count);
            Assert.False(checks.Items[0].Selected);
            Assert.True(checks.Items[1].Selected);

            var radios = new RadioButtonList();
            // Without a default, the first item is selected.
            SettingHelper.BindRadioList(radios, "status");
            Assert.Equal("0", radios.SelectedValue);
            SettingHelper.BindRadioList(radios, "status", "1");
            Assert.Equal("Published", radios.SelectedItem.Text);

            var drop = new DropDownList();
            SettingHelper.BindDropList(drop, "status");
            // The drop list gets an extra first item, "--全部--" with an empty value, ahead of the
            // group's two items, so there are three.
            Assert.Equal(3, drop.Items.Count);
            Assert.Equal("--全部--", drop.Items[0].Text);
            Assert.Equal("", drop.Items[0].Value);
            Assert.Equal("Draft", drop.Items[1].Text);
        }
    }

    public class LayoutSettingTests {
        [Fact]
        public void PrintSettingUtilGivesTheNamedLayout() {
            // Reads the "invoice" print layout, whose attributes come back as strings.
            PS_Info layout = PrintSettingUtil.GetReport("invoice");
            Assert.Equal("1100", layout.A4Height);
            Assert.Equal("logo.png", layout.Img.File);
            Assert.Equal("OrderNo", layout.barcode.Data);
            Assert.Equal("CustomerName", layout.Head.dataList[0].Data);
            Assert.Equal(2, layout.List.dataList.Count);
            Assert.Equal("25", layout.List.PageSize);
            Assert.Equal("10", layout.Tail.ImgTopRelative);
            // A blank name gives null, while a name that is not defined throws.
            Assert.Null(PrintSettingUtil.GetReport(" "));
            Assert.Throws<Exception>(() => PrintSettingUtil.GetReport("label"));
        }

        [Fact]
        public void ReportSettingUtilGivesTheNamedLayout() {
            // The "order" layout has a head and a body section; the body items keep their order
            // and the names as written, including "Amount".
            Report report = ReportSettingUtil.GetReport("order");
            Assert.Equal("head", report.Header.Name);
            Assert.Equal("OrderNo", report.Header.Items[1].Data);
            Assert.Equal("lines", report.Body.Name);
            Assert.Equal(new[] { "product", "qty", "price", "day", "Amount" }, report.Body.Items.ConvertAll(c => c.Name));
            // A name known to the print layout reader is unknown to the report reader, which
            // throws.
            Assert.Throws<Exception>(() => ReportSettingUtil.GetReport("invoice"));
        }
    }
}
