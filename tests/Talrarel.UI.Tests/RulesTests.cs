/*
 * Covers the input rules behind editable fields. Validated values parse text in the current
 * culture, round it to their format and check it against limits. When new text fails, they keep
 * the last valid value. A message set from outside overrides the value's own result. The area
 * equation editor adds checks across fields. The language file choice is written to the current
 * user's registry and read back from it.
 */
using System;
using System.Globalization;
using System.IO;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;
using Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape;
using Xunit;

namespace Talrarel.UI.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ValidatedValuesKeepTheLastValidValueAndReportLimitsAndCrossChecks()
        {
            var value = new ValidatedDouble("F2", true, 0, 10);
            value.Text = (1.236).ToString(CultureInfo.CurrentCulture);
            // F2 rounds 1.236 to 1.24 when the text is taken.
            Assert.Equal(1.24, value.Value);

            value.Text = "11";
            Assert.False(value.IsValid);
            Assert.Equal(string.Format(Lang.ValidationError_LesserThan, (10.0).ToString("F2", CultureInfo.CurrentCulture)), value.ErrorMessage);
            // 11 is above the maximum of 10, so Value keeps 1.24. GetValueOrDefault throws when
            // told not to fall back, and gives NaN when told to.
            Assert.Equal(1.24, value.Value);
            Assert.Throws<InvalidOperationException>(() => value.GetValueOrDefault(false));
            Assert.True(double.IsNaN(value.GetValueOrDefault(true)));

            value.Text = "";
            Assert.Equal(Lang.ValidationError_ValueRequired, value.ErrorMessage);

            // A value set by the program is checked too.
            value.Value = -1;
            Assert.False(value.IsValid);

            value.Value = 5;
            value.SetGlobalErrorMessage("pair");
            // The value is in range on its own, but the global message makes the field invalid and
            // replaces its own message.
            Assert.True(value.IsValidStandalone);
            Assert.False(value.IsValid);
            Assert.Equal("pair", value.ErrorMessage);

            Assert.Equal("05", new ValidatedInt32LeadingZero(0, 59) { Value = 5 }.Text);

            var date = new ValidatedDateTime(new DateTime(2020, 1, 1), null, null);
            date.Text = new DateTime(2019, 6, 1).ToString("G", CultureInfo.CurrentCulture);
            // A date earlier than the one passed to the constructor is invalid.
            Assert.False(date.IsValid);
            date.Text = "not a date";
            Assert.Equal(Lang.ValidationError_NotValidDateTime, date.ErrorMessage);
        }

        [Fact]
        public void AreaEquationNeedsRisingStagesAndAConstant()
        {
            var editor = new AreaEquationEditorModel(null, new AreaEquation(AreaEquationType.Quadratic, 1, 2, 0.5, 1, 2));
            Assert.True(editor.CheckIsValid());

            editor.MinStage.Text = "3";
            // With the minimum stage above the maximum, the message goes on MaxStage, not on the
            // field that was edited.
            Assert.Equal(Lang.ValidationError_MinMaxStage, editor.MaxStage.ErrorMessage);
            editor.MinStage.Text = "1";
            Assert.True(editor.CheckIsValid());

            editor.ConstantA.Text = "0";
            editor.ConstantB.Text = "0";
            editor.ConstantC.Text = "0";
            // Setting all three constants to zero flags ConstantA and makes the whole editor
            // invalid.
            Assert.Equal(Lang.ValidationError_Constant, editor.ConstantA.ErrorMessage);
            Assert.False(editor.CheckIsValid());
        }

        [Fact]
        public void LanguageFileChoiceIsReadWhereTheSettingsWriteIt()
        {
            // The earlier value is kept so the finally block can put it back, or delete the value
            // if there was none.
            var previous = AppSettings.GetRegistrySetting("LanguageFile", null);
            var file = Path.GetTempFileName();
            try
            {
                AppSettings.SetLanguageFile(file);
                Assert.True(AppSettings.IsRestartRequired);
                Assert.Equal(file, LangOperations.GetBestLanguageFile());
            }
            finally
            {
                if (previous != null)
                {
                    AppSettings.SetRegistrySetting("LanguageFile", previous);
                }
                else
                {
                    using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\TalteVan\IQ\00", true))
                    {
                        key.DeleteValue("LanguageFile", false);
                    }
                }
                File.Delete(file);
            }
        }
    }
}
