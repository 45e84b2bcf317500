/*
 * Stands in for Windows' COM runtime, ole32.dll, whose CoCreateInstance Mono calls when the
 * vendor code creates a control by CLSID (Type.GetTypeFromCLSID + Activator.CreateInstance).
 * No COM server is registered on this machine, but this Mono aborts the whole process, instead
 * of throwing, when that creation fails. So CoCreateInstance hands back an inert object that
 * answers only IUnknown: Mono cannot call a COM object's methods, so every call on it throws,
 * and the vendor code takes its own error path, as it does for a control that isn't installed.
 * Built as libole32.so; Mono finds it for mscorlib's [DllImport("ole32.dll")] through
 * LD_LIBRARY_PATH.
 */
#include <stdlib.h>
#include <string.h>

typedef struct { const void *const *vtbl; unsigned refs; } Unknown;

static const unsigned char IID_IUnknown[16] = { 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static int QueryInterface(Unknown *self, const unsigned char *iid, void **ppv)
{
    if (memcmp(iid, IID_IUnknown, sizeof IID_IUnknown) == 0)
    {
        self->refs++;
        *ppv = self;
        return 0; /* S_OK */
    }
    *ppv = NULL;
    return (int)0x80004002; /* E_NOINTERFACE */
}

static unsigned AddRef(Unknown *self)
{
    return ++self->refs;
}

static unsigned Release(Unknown *self)
{
    unsigned refs = --self->refs;
    if (refs == 0)
        free(self);
    return refs;
}

static const void *const vtbl[] = { (const void *)QueryInterface, (const void *)AddRef, (const void *)Release };

/* Each creation makes an object of its own, as a COM server does: Mono keeps one wrapper per
   object, so a shared one would come back as the wrapper of an earlier, other class. */
int CoCreateInstance(const void *clsid, void *outer, unsigned context, const unsigned char *iid, void **ppv)
{
    Unknown *created = calloc(1, sizeof *created);
    int result;
    if (created == NULL)
        return (int)0x8007000E; /* E_OUTOFMEMORY */
    created->vtbl = vtbl;
    result = QueryInterface(created, iid, ppv);
    if (result != 0)
        free(created);
    return result;
}
