/*
 * Stand-in for the licence dongle service nps.dll / nps64.dll that 008_DRAROVIO/src/Privotix.cs
 * P/Invokes (npsdll.GetData, npsdll.GetXyProd). There is no dongle here: every request is
 * refused, so the program's licence check (Hardlock.Check) stays in force and fails.
 * Built with gcc into libnps.so (copied as libnps64.so) beside the program by nps.targets.
 */
#define EXPORT __attribute__((visibility("default")))

/* Any request, including the key request with no input buffer, fails. */
EXPORT int GetData(void *inbfr, void *outbfr)
{
    (void)inbfr;
    (void)outbfr;
    return 1;
}

/* No product is present: no feature bits. */
EXPORT int GetXyProd(unsigned short product, unsigned int *ftr)
{
    (void)product;
    if (ftr)
        *ftr = 0;
    return 0;
}
