using CALDAREX.Collections;

namespace CALDAREX.Ydf
{
   /// <summary>
   /// Joins consecutive frames into sample frames; only one sample frame is open at a time.
   /// </summary>
   public class YdfSFrameParser
   {
      YdfSampleFrame currentSampleFrame;

      YdfTable[] rootTables;

      public YdfSFrameParser(YdfTable[] rootTables)
      {
         this.rootTables = rootTables;
      }

      public YdfTable[] RootTables => rootTables;

      private ErrorHandler errorHandler;

      public ErrorHandler ErrorHandler
      {
         get {return errorHandler;}
         set {errorHandler = value;}
      }

      private void Error(long filePosition, ErrorCode code)
      {
         Error(filePosition, code, "");
      }

      private void Error(long filePosition, ErrorCode code, string message)
      {
         if (message == null || message == "") {
            message = code.ToString();
         }

         if (errorHandler != null) {
            errorHandler(new ErrorInfo(code, message));
         }
      }
      #region I/O
      public YdfSampleFrame ParseSFrame(YdfFrameCode code, ByteArrayView data, long filePosition = 0)
      {
         YdfSampleFrame sampleFrame = null;
         // The lock keeps the open sample frame consistent when frames come from several threads.
         lock (this) {
            // parse frame info, may throw
            YdfSFrame frame = new YdfSFrame(code, data);
            // initialize new SampleFrame
            if (currentSampleFrame == null) {
               currentSampleFrame = new YdfSampleFrame(frame.SampleFrameId);
            }

            // start new in the unlikely event of SampleFrameId change
            if (currentSampleFrame.SampleFrameId != frame.SampleFrameId) {
               Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame, "Incomplete YDF Sample Frame");
               currentSampleFrame = new YdfSampleFrame(frame.SampleFrameId);
            }
            // note frame data references the source data which is expected to be in its final location
            // only then it can be immediately processed in place
            // otherwise YdfSampleFrame.AddFrame() has to copy the data to its private payload
            currentSampleFrame.AddFrame(frame);
            // A sample frame closes only when the last expected index arrives; if frames went
            // missing, CompleteSampleFrame reports it and returns null.
            if (frame.FrameIndex + 1 == currentSampleFrame.FrameCount) {
               if (CompleteSampleFrame(filePosition)) {
                  sampleFrame = currentSampleFrame;
               }
               currentSampleFrame = null;
            }
         }
         return sampleFrame;
      }

      public void EndOfData(long filePosition = 0)
      {
         // make sure any partial frames are flushed out
         if (currentSampleFrame == null) {
            return;
         }
         // Called at end of input; a still-open frame is always reported here, since its last
         // frame never came.
         CompleteSampleFrame(filePosition);
         currentSampleFrame = null;
      }

      bool CompleteSampleFrame(long filePosition)
      {
         // Incomplete or failing frames are only reported to the error handler and never thrown.
         if (!currentSampleFrame.IsComplete) {
            Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame, "Incomplete YDF Sample Frame");
            return false;
         }
         try {
            currentSampleFrame.Parse(rootTables);
            return true;
         }
         catch (C4Exception ex) {
            Error(filePosition, ex.Code, ex.Message);
         }
         return false;
      }

      #endregion
   }
}
