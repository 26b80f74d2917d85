/*
 * Lists the states of a processing run: not started, running, canceling, error and success.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.CommonControls.Progress
{
    public enum ProcessingStatus
    {
        NotStarted,
        Running,
        Canceling,
        Error,
        Success
    }
}
