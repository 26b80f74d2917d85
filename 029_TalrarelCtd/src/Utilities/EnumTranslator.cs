/*
 * WPF value converter that turns enum values into display text for bindings. Each known enum type
 * is matched in turn and handed to its own translator; any other value falls back to a spaced-out
 * form of its ToString text. The conversion only goes one way.
 */
namespace Talrarel.Ctd.Utilities
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using CtdFiles;
    using Devices;
    using Dialogs.Export;
    using Dialogs.Import;
    using Export;
    using Globals;
    using Ribbon.Filter;
    using UserControls.Charts;
    using UserControls.Map;

    public class EnumTranslator : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source yields null, so the bound target shows nothing instead of a fallback
            // text.
            if (value == null)
            {
                return null;
            }

            // A boxed enum passes the is test only for its own enum type, so at most one branch
            // applies and the order of the tests does not change the result.
            if (value is ChartsAxisSynchronizationType)
            {
                return ChartsAxisSynchronizationTypeTranslator.Translate((ChartsAxisSynchronizationType)value);
            }

            if (value is DeletedFlagSetting)
            {
                return DeletedFlagSettingTranslator.Translate((DeletedFlagSetting)value);
            }

            if (value is DeviceOperation)
            {
                return DeviceOperationTranslator.Translate((DeviceOperation)value);
            }

            if (value is ExportFormat)
            {
                return ExportFormatTranslator.Translate((ExportFormat)value);
            }

            if (value is ExportPackaging)
            {
                return ExportPackagingTranslator.Translate((ExportPackaging)value);
            }

            if (value is FileMergeStatus)
            {
                return FileMergeStatusTranslator.Translate((FileMergeStatus)value);
            }

            if (value is FileSelectionForExport)
            {
                return FileSelectionForExportTranslator.Translate((FileSelectionForExport)value);
            }

            if (value is ImportMergeSetting)
            {
                return ImportMergeSettingTranslator.Translate((ImportMergeSetting)value);
            }

            if (value is ImportProjectSetting)
            {
                return ImportProjectSettingTranslator.Translate((ImportProjectSetting)value);
            }

            if (value is MapCoordinatesControlType)
            {
                return MapCoordinatesControlTypeTranslator.Translate((MapCoordinatesControlType)value);
            }

            if (value is SampleListType)
            {
                return SampleListTypeTranslator.Translate((SampleListType)value);
            }

            // Fallback for unlisted enums and any other non-null value, including strings and
            // numbers, using their ToString text.
            return CommonUtilities.ConvertPascalCaseToStringWithSpaces(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that write back, such as two-way bindings, would throw here; the converter
            // suits one-way display only.
            throw new NotImplementedException("ConvertBack not implemented.");
        }
    }
}
