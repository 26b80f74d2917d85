using C4.YS;
using CALDAREX.Ydf;

//C4.Ydf.YdfDataAccessFunctions.cs

namespace CALDAREX.Ydf
{
	/// <summary>
	/// Summary description for YdfDataAccessFunctions.
	/// </summary>
	internal class YdfDataAccessFunctions
	{ 
	} // class YdfDataAccessFunctions
} // namespace C4.Ydf
