/*
 * Records one instrument self-test: its UTC time, the instrument serial number,
 * pass/fail/not-performed results for battery, temperature sensor, compass and data storage, and
 * the battery voltage. Derived flags report whether any check ran and whether none failed.
 * Serialize and the PropertyBag constructor round-trip the record, storing the voltage as a value
 * with units. GetReportSection turns the record into a report section that drops checks that were
 * not performed. The extension class supplies display text and report statuses for the item
 * results, and GetReportSection relies on both.
 */
using System;
using System.Linq;
using TalteVan.Framework.Reports;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data
{
    [Immutable]
    public class SystemTest : IPropertyBagSerializable
    {
        /// <summary>
        /// Rejects any DateTime whose Kind is not Utc, including Unspecified. Every path that
        /// builds an instance, including deserialization and the Blank initializer with
        /// FrameworkConstants.MinSensibleDate, must therefore supply a UTC-kind time or an
        /// ArgumentException is thrown.
        /// </summary>
        public SystemTest(DateTime testTime, string instrumentSerialNumber, SystemTestItemResult battery,
            SystemTestItemResult temperatureSensor, SystemTestItemResult compass,
            SystemTestItemResult dataStorageDevice, double batteryVoltage)
        {
            if (testTime.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("testTime not in UTC");
            }

            TestTime = testTime;
            InstrumentSerialNumber = instrumentSerialNumber;
            Battery = battery;
            TemperatureSensor = temperatureSensor;
            Compass = compass;
            DataStorageDevice = dataStorageDevice;
            BatteryVoltage = batteryVoltage;
        }

        public DateTime TestTime { get; }
        public string InstrumentSerialNumber { get; }
        public SystemTestItemResult Battery { get; }
        public SystemTestItemResult TemperatureSensor { get; }
        public SystemTestItemResult Compass { get; }
        public SystemTestItemResult DataStorageDevice { get; }
        [PropertyBagSerialization("V")]
        public double BatteryVoltage { get; }

        /// <summary>
        /// True as soon as any one of the four checks has a result other than NotPerformed.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool SystemTestPerformed =>
            Battery != SystemTestItemResult.NotPerformed ||
            TemperatureSensor != SystemTestItemResult.NotPerformed ||
            Compass != SystemTestItemResult.NotPerformed ||
            DataStorageDevice != SystemTestItemResult.NotPerformed;

        /// <summary>
        /// Only a Failed result makes this false, so NotPerformed counts as passing. A test in
        /// which nothing ran also yields true, so combine this with SystemTestPerformed when that
        /// matters.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool AllPerformedChecksPassed =>
            (Battery != SystemTestItemResult.Failed) &&
            (TemperatureSensor != SystemTestItemResult.Failed) &&
            (Compass != SystemTestItemResult.Failed) &&
            (DataStorageDevice != SystemTestItemResult.Failed);

        /// <summary>
        /// BatteryVoltage is left out of the comparison. Blank's voltage is NaN, and NaN never
        /// equals itself, so including it would make even Blank report false.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool IsBlank =>
            (TestTime == Blank.TestTime) &&
            (InstrumentSerialNumber == Blank.InstrumentSerialNumber) &&
            (Battery == Blank.Battery) &&
            (TemperatureSensor == Blank.TemperatureSensor) &&
            (Compass == Blank.Compass) &&
            (DataStorageDevice == Blank.DataStorageDevice);

        /// <summary>
        /// Every check is NotPerformed and the voltage is NaN, so SystemTestPerformed is false and
        /// the report omits the voltage text.
        /// </summary>
        public static SystemTest Blank = new SystemTest(FrameworkConstants.MinSensibleDate, "",
            SystemTestItemResult.NotPerformed, SystemTestItemResult.NotPerformed, SystemTestItemResult.NotPerformed,
            SystemTestItemResult.NotPerformed, double.NaN);

        #region Serialization

        /// <summary>
        /// The voltage goes through SetValueWithUnits with the Voltage measurement type. The
        /// reading constructor uses the same type, and both must stay in step.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetDateTime(nameof(TestTime), TestTime);
            propertyBag.SetString(nameof(InstrumentSerialNumber), InstrumentSerialNumber);
            propertyBag.SetEnum(nameof(Battery), Battery);
            propertyBag.SetEnum(nameof(TemperatureSensor), TemperatureSensor);
            propertyBag.SetEnum(nameof(Compass), Compass);
            propertyBag.SetEnum(nameof(DataStorageDevice), DataStorageDevice);
            propertyBag.SetValueWithUnits(nameof(BatteryVoltage), MeasurementTypes.Voltage, BatteryVoltage);
            return propertyBag;
        }

        /// <summary>
        /// Goes through the main constructor, so a stored test time that does not come back with
        /// Utc kind makes reading throw.
        /// </summary>
        public SystemTest(PropertyBag propertyBag)
            : this(propertyBag.GetDateTime(nameof(TestTime)),
                propertyBag.GetString(nameof(InstrumentSerialNumber)),
                propertyBag.GetEnum<SystemTestItemResult>(nameof(Battery)),
                propertyBag.GetEnum<SystemTestItemResult>(nameof(TemperatureSensor)),
                propertyBag.GetEnum<SystemTestItemResult>(nameof(Compass)),
                propertyBag.GetEnum<SystemTestItemResult>(nameof(DataStorageDevice)),
                propertyBag.GetValueWithUnits(nameof(BatteryVoltage), MeasurementTypes.Voltage))
        {
        }
        
        public static SystemTest Deserialize(PropertyBag propertyBag)
        {
            return new SystemTest(propertyBag);
        }

        #endregion
        
        #region Reporting

        /// <summary>
        /// The time line shows TestTime converted to display time with the given offset, followed
        /// by the time zone name in parentheses. When no check was performed, the line instead
        /// shows the not-performed text with Error status.
        /// </summary>
        public Section GetReportSection(ReportFormat reportFormat, TimeSpan? dataCollectionTimeOffset, bool allowRunSystemTest)
        {
            Field testTime = SystemTestPerformed
                ? Field.CreateField(Lang.Common_SystemTest_TestTime,
                                $"{UnitsUtilities.ConvertUtcTimeToDisplayTime(TestTime, dataCollectionTimeOffset):yyyy-MM-dd HH:mm} ({UnitsUtilities.GetDisplayTimeZoneName(dataCollectionTimeOffset, true)})")
                : new Field(Lang.Common_SystemTest_TestTime, Lang.Common_SystemTest_TestNotPerformed, ReportItemStatus.Error);

            // The DualColumnInterleaved format gets a blank field after the temperature sensor,
            // and other formats get a null placeholder there. Nulls and NotApplicable items are
            // then filtered out, and since NotPerformed maps to NotApplicable, unrun checks
            // disappear. For example, Battery Passed at 12.4 V with Compass NotPerformed shows the
            // battery text with the voltage in display units and no compass line. The "run new
            // test" action is offered only when allowRunSystemTest is true; otherwise the section
            // gets null actions.
            Section section = new Section("SystemTest", Lang.Common_SystemTest,
                ReportUtilities.AdjustOrder(
                    new ISectionItem[]
                    {
                        testTime,
                        new Field(Lang.Common_SystemTest_Battery, Battery.Translate() +
                            (double.IsNaN(BatteryVoltage) ? "" : (" (" + Measurements.Voltage.ConvertToDisplayUnitAndFormatWithUnitName(BatteryVoltage) + ")")),
                                Battery.ToReportItemStatus()),
                        new Field(Lang.Common_SystemTest_TemperatureSensor, TemperatureSensor.Translate(), TemperatureSensor.ToReportItemStatus()),
                        reportFormat == ReportFormat.DualColumnInterleaved ? Field.BlankField : null,
                        new Field(Lang.Common_SystemTest_Compass, Compass.Translate(), Compass.ToReportItemStatus()),
                        new Field(Lang.Common_SystemTest_DataStorageDevice, DataStorageDevice.Translate(), DataStorageDevice.ToReportItemStatus())
                    }.Where(si => (si != null) && (si.Status != ReportItemStatus.NotApplicable)),
                    reportFormat
                ),
                false,
                allowRunSystemTest ? new string[] { Lang.Common_SystemTest_RunNewTest } : null);

            return section;
        }

        #endregion
    }

    public static class SystemTestItemResultExtensions
    {
        /// <summary>
        /// Results without a case of their own fall back to DefaultTranslate.
        /// </summary>
        public static string Translate(this SystemTestItemResult enumValue)
        {
            switch (enumValue)
            {
                case SystemTestItemResult.NotPerformed:
                    return Lang.Enum_SystemTestItemResult_NotPerformed;
                case SystemTestItemResult.Passed:
                    return Lang.Enum_SystemTestItemResult_Passed;
                case SystemTestItemResult.Failed:
                    return Lang.Enum_SystemTestItemResult_Failed;
                default:
                    return enumValue.DefaultTranslate();
            }
        }

        /// <summary>
        /// NotPerformed and any unknown value map to NotApplicable, which GetReportSection uses to
        /// drop those lines from the report.
        /// </summary>
        public static ReportItemStatus ToReportItemStatus(this SystemTestItemResult enumValue)
        {
            switch (enumValue)
            {
                case SystemTestItemResult.NotPerformed:
                    return ReportItemStatus.NotApplicable;
                case SystemTestItemResult.Passed:
                    return ReportItemStatus.Ok;
                case SystemTestItemResult.Failed:
                    return ReportItemStatus.Error;
                default:
                    return ReportItemStatus.NotApplicable;
            }
        }
    }
}
