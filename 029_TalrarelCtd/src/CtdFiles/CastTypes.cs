namespace Talrarel.Ctd.CtdFiles
{
    /// <summary>
    /// Cast type of a file as kept in the database (CtdFile.CastType) and filtered by the ribbon:
    /// 1 is a cast, 2 a spot sample, 3 an invalid cast.
    /// </summary>
    public enum CastTypes
    {
        Unknown = 0,
        UpDown = 1,
        Spot = 2,
        Invalid = 3
    }

    /// <summary>
    /// Cast type a CTD file holds, with the same numbers as <see cref="CastTypes"/>: a header only
    /// file holds no usable cast.
    /// </summary>
    public enum CtdFileHeaderCastType
    {
        Cast = 1,
        Spot = 2,
        Header = 3
    }
}
