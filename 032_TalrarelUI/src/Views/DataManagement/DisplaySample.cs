namespace Talrarel.UI.Views.DataManagement {
    using System;
    using Talrarel.BusinessLogic.Devices;

    /// <summary>
    /// One sample of a selected file, as the table, charts and exports show it. The indexer gives
    /// a field's value in base units ([field index, element index]).
    /// </summary>
    public struct DisplaySample
    {
        private readonly FileModel _file;

        public DisplaySample(FileModel file, int sampleIndex, bool isLastSampleInFile)
            : this()
        {
            _file = file;
            SampleIndex = sampleIndex;
            IsLastSampleInFile = isLastSampleInFile;
        }

        public DeviceFileData DeviceFileData
        {
            get { return _file.DeviceFileData; }
        }

        public string FileName
        {
            get { return _file.Name; }
        }

        public int SampleIndex { get; private set; }

        public bool IsLastSampleInFile { get; private set; }

        public int SampleNumber
        {
            get { return DeviceFileData.SampleNumber[SampleIndex]; }
        }

        public DateTime SampleTime
        {
            get { return DeviceFileData.SampleTime[SampleIndex]; }
        }

        public double this[int fieldIndex, int elementIndex]
        {
            get { return _file.GetFieldValue(fieldIndex, SampleIndex, elementIndex); }
        }
    }
}
