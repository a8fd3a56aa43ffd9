/* Stand-in for Windows' ole32.dll: its CoCreateInstance, which Mono calls to create a [ComImport] class.
   It creates the classes of TorraViaServer.dll, the stand-in of the TorraVia COM server lying beside
   this library, through Mono's embedding API (exported by the mono executable itself). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <string.h>

extern void *mono_domain_get(void);
extern void *mono_domain_assembly_open(void *domain, const char *name);
extern void *mono_assembly_get_image(void *assembly);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);

#define REGDB_E_CLASSNOTREG ((int)0x80040154)

int CoCreateInstance(void *clsid, void *outer, unsigned context, const void *iid, void **object)
{
    Dl_info info;
    char path[4096] = "";
    void *assembly, *method, *result, *exc = NULL;

    *object = NULL;
    if (dladdr((void *)CoCreateInstance, &info) && strlen(info.dli_fname) < sizeof path - 32)
        strcpy(path, info.dli_fname);
    strcpy(strrchr(path, '/') ? strrchr(path, '/') + 1 : path, "TorraViaServer.dll");

    assembly = mono_domain_assembly_open(mono_domain_get(), path);
    if (!assembly)
        return REGDB_E_CLASSNOTREG;
    method = mono_class_get_method_from_name(
        mono_class_from_name(mono_assembly_get_image(assembly), "TorraViaServer", "ClassFactory"), "CreateInstance", 1);
    result = mono_runtime_invoke(method, NULL, &clsid, &exc);
    if (!exc)
        *object = *(void **)mono_object_unbox(result);
    return *object ? 0 : REGDB_E_CLASSNOTREG;
}
