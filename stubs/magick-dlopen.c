/* Loader shim for this machine, not part of IxneTra: an LD_PRELOAD library that wraps dlopen.
 * Mono loads native libraries with RTLD_GLOBAL, and libgdiplus (every form) has already brought in
 * the system's GLib, pango and cairo. Magick.NET's native library bundles and exports its own copies,
 * so loading it the same way aborts the process ("cannot register existing type 'gchar'").
 * For a path containing "Magick.Native" only, this loads it with RTLD_DEEPBIND and without RTLD_GLOBAL.
 * Build: gcc -shared -fPIC -o stubs/magick-dlopen.so stubs/magick-dlopen.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <string.h>

void *dlopen(const char *file, int flags)
{
    static void *(*real_dlopen)(const char *, int);
    if (!real_dlopen)
        real_dlopen = (void *(*)(const char *, int))dlsym(RTLD_NEXT, "dlopen");
    if (file && strstr(file, "Magick.Native"))
        flags = (flags & ~RTLD_GLOBAL) | RTLD_DEEPBIND;
    return real_dlopen(file, flags);
}
