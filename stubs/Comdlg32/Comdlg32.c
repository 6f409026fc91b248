/* Stand-in for Windows' Comdlg32.dll, not the real one: GetOpenFileName and GetSaveFileName ask on
 * the terminal. Each prints the dialog's title (or "Open") and its filter, then reads one line of
 * standard input, a byte at a time so that nothing past it is taken. An empty line or the end of
 * input cancels. The struct is Win32's OPENFILENAME as Mono marshals Common.OpenFileDlg: strings
 * are UTF-8 char pointers. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

typedef struct {
    int structSize;
    void *dlgOwner;
    void *instance;
    const char *filter;
    char *customFilter;
    int maxCustFilter;
    int filterIndex;
    char *file;
    int maxFile;
    char *fileTitle;
    int maxFileTitle;
    const char *initialDir;
    const char *title;
    int flags;
    short fileOffset;
    short fileExtension;
    const char *defExt;
    void *custData;
    void *hook;
    const char *templateName;
    void *reservedPtr;
    int reservedInt;
    int flagsEx;
} OpenFileName;

static int Ask(OpenFileName *ofn, int save)
{
    char answer[4096];
    size_t length = 0;
    char c;
    const char *name;
    const char *dot;

    if (ofn == NULL || ofn->structSize != (int)sizeof(OpenFileName) || ofn->file == NULL || ofn->maxFile < 1)
        return 0;
    printf("%s %s\n", ofn->title ? ofn->title : "Open", ofn->filter ? ofn->filter : "");
    fflush(stdout);
    while (read(0, &c, 1) == 1 && c != '\n')
        if (length < sizeof answer - 1)
            answer[length++] = c;
    if (length > 0 && answer[length - 1] == '\r')
        length--;
    answer[length] = '\0';
    if (length == 0)
        return 0;

    name = strrchr(answer, '/');
    dot = strrchr(name ? name : answer, '.');
    snprintf(ofn->file, ofn->maxFile, "%s%s%s%s%s",
             answer[0] != '/' && ofn->initialDir ? ofn->initialDir : "",
             answer[0] != '/' && ofn->initialDir ? "/" : "",
             answer,
             save && dot == NULL && ofn->defExt ? "." : "",
             save && dot == NULL && ofn->defExt ? ofn->defExt : "");
    return 1;
}

int GetOpenFileName(OpenFileName *ofn)
{
    return Ask(ofn, 0);
}

int GetSaveFileName(OpenFileName *ofn)
{
    return Ask(ofn, 1);
}
