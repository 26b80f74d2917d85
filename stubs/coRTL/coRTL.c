/*
 * Stand-in for the host runtime library coRTL.dll / coRTL64.dll that 008_DRAROVIO/src/Privotix.cs
 * (class coRTL) loads and asks, through its one entry point cortl_getintf, for the interfaces
 * ILangIntf, IProject, ID32 and IDC2 (IUnknown-based objects, called through their vtables in the
 * order the project's interface declarations give).
 *
 * What it does:
 *  - IProject.GetProjDir: the project folder is the setting CORTL_PROJECT_DIR (environment), or the
 *    current folder when it is not set; dir_raw is its "Raw" subfolder; with slash set the path
 *    ends in '/'. GetNextProjFileW lists no project charts. HelpIdx: there is no help viewer.
 *  - ILangIntf.lsw: no translation table, every text is the empty string (the program then keeps
 *    its own resource text).
 *  - ID32.Destroy / IDC2.Destroy: nothing to release.
 * Vtable slots the program never calls are left empty.
 * Built with gcc into libcoRTL.so (copied as libcoRTL64.so) beside the program by coRTL.targets.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define E_NOINTERFACE ((int32_t)0x80004002)

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { void **vtbl; const GUID *iid; } OBJ;

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_ILangIntf = { 0xF08E1777, 0x6964, 0x4114, { 0x9C, 0xDF, 0x30, 0x44, 0x51, 0x40, 0x4D, 0xBF } };
static const GUID IID_IProject = { 0x5B0E4C1A, 0x2F63, 0x4D8B, { 0x9A, 0x71, 0x0C, 0x8E, 0x3D, 0x6F, 0x2B, 0x14 } };
static const GUID IID_ID32 = { 0x63786B5D, 0x85A0, 0x4AE2, { 0xA0, 0x2E, 0x4A, 0x5B, 0xBA, 0x1D, 0xB7, 0xA1 } };
static const GUID IID_IDC2 = { 0xDF7ACFE0, 0xBC8F, 0x11D4, { 0x9D, 0x64, 0xA5, 0x2F, 0x3D, 0x0D, 0x73, 0x7C } };

/* IUnknown: the objects are static, so the reference count is not kept. */
static int32_t QueryInterface(OBJ *self, const GUID *iid, void **out)
{
    if (!memcmp(iid, self->iid, sizeof(GUID)) || !memcmp(iid, &IID_IUnknown, sizeof(GUID)))
    {
        *out = self;
        return 0;
    }
    *out = NULL;
    return E_NOINTERFACE;
}
static uint32_t AddRef(OBJ *self) { (void)self; return 1; }
static uint32_t Release(OBJ *self) { (void)self; return 1; }
static void Destroy(OBJ *self) { (void)self; }

/* ILangIntf */
static const uint16_t empty_text[1] = { 0 };
static const uint16_t *lsw(OBJ *self, void *hi, int id) { (void)self; (void)hi; (void)id; return empty_text; }

/* IProject; ids as the program's dir_id: dir_prj, dir_raw, dir_brd */
static __thread char dir_buf[4096];
static const char *GetProjDir(OBJ *self, int id, int slash)
{
    (void)self;
    const char *setting = getenv("CORTL_PROJECT_DIR");
    if (setting && *setting)
        strncpy(dir_buf, setting, sizeof(dir_buf) - 16);
    else if (!getcwd(dir_buf, sizeof(dir_buf) - 16))
        strcpy(dir_buf, ".");
    dir_buf[sizeof(dir_buf) - 16] = 0;
    size_t n = strlen(dir_buf);
    while (n > 1 && dir_buf[n - 1] == '/')
        dir_buf[--n] = 0;
    if (id == 1)
        strcat(dir_buf, "/Raw");
    if (slash)
        strcat(dir_buf, "/");
    return dir_buf;
}
static int GetNextProjFileW(OBJ *self, int *iterator, int flags, uint16_t *name, int size)
{
    (void)self; (void)iterator; (void)flags;
    if (name && size > 0)
        name[0] = 0;
    return 0;
}
static void HelpIdx(OBJ *self, void *hwnd, const char *file, unsigned int topic) { (void)self; (void)hwnd; (void)file; (void)topic; }

/* ILangIntf: Destroy, ls, lsd, lf, SetPrivotixLanguage, SetActLanguage, GetLanguageCount,
   GetLangInfo, mt_1, lsb, lsw */
static void *langintf_vtbl[] = { QueryInterface, AddRef, Release, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, lsw };
/* IProject: GetProjDir, GetNextProjFileW, InitChart, HelpIdx */
static void *project_vtbl[] = { QueryInterface, AddRef, Release, GetProjDir, GetNextProjFileW, NULL, HelpIdx };
/* ID32 and IDC2: Destroy first */
static void *destroy_vtbl_id32[] = { QueryInterface, AddRef, Release, Destroy };
static void *destroy_vtbl_idc2[] = { QueryInterface, AddRef, Release, Destroy };

static OBJ langintf = { langintf_vtbl, &IID_ILangIntf };
static OBJ project = { project_vtbl, &IID_IProject };
static OBJ id32 = { destroy_vtbl_id32, &IID_ID32 };
static OBJ idc2 = { destroy_vtbl_idc2, &IID_IDC2 };

EXPORT int cortl_getintf(const GUID *iid, void **intf)
{
    OBJ *all[] = { &langintf, &project, &id32, &idc2 };
    for (unsigned i = 0; i < sizeof(all) / sizeof(all[0]); i++)
        if (!memcmp(iid, all[i]->iid, sizeof(GUID)))
        {
            *intf = all[i];
            return 0;
        }
    *intf = NULL;
    return E_NOINTERFACE;
}
