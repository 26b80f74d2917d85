using System;

namespace TalteVan.BoardTest.Core
{
	/// <summary>
	/// One entry of the board test sequence: its name, whether it starts without waiting for 'S',
	/// the check itself and the operator's verdict.
	/// </summary>
	internal sealed class Test
	{
		private readonly Action _run;

		public Test(string name, bool autoStart, Action run)
		{
			Name = name;
			AutoStart = autoStart;
			_run = run;
		}

		public string Name { get; private set; }

		public bool AutoStart { get; private set; }

		public bool Passed { get; set; }

		public void Run()
		{
			_run();
		}
	}
}
