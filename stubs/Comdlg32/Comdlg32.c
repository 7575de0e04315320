/*
 * Stand-in for Windows' Comdlg32.dll GetOpenFileName, as OFDWinAPI calls it under Mono
 * (built as libComdlg32.so beside WifiSync.exe by Comdlg32.targets).
 * Prints the filter text, reads a path from standard input and returns 1 with the path in
 * ofn->file; returns 0 for an empty line, end of input or (with OFN_FILEMUSTEXIST) a missing file.
 * Strings arrive as UTF-8 (CharSet.Auto on Mono outside Windows). Mono's marshaler sizes each
 * string's buffer for the whole string but copies it only up to the first '\0', so of the filter
 * "name\0pattern\0\0" only the name arrives, and ofn->file (MAX_PATH '\0's) holds maxFile bytes.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define OFN_FILEMUSTEXIST 0x00001000

/* OFDWinAPI.OpenFileName, LayoutKind.Sequential */
typedef struct
{
    int structSize;
    void *hwndOwner;
    void *instance;
    char *filter;
    char *customFilter;
    int maxCustFilter;
    int filterIndex;
    char *file;
    int maxFile;
    char *fileTitle;
    int maxFileTitle;
    char *initialDir;
    char *title;
    int flags;
    short fileOffset;
    short fileExtension;
    char *defExt;
    void *custData;
    void *hook;
    char *templateName;
    void *reservedPtr;
    int reservedInt;
    int flagsEx;
} OpenFileName;

int GetOpenFileName(OpenFileName *ofn)
{
    char line[4096];
    size_t length;

    if (ofn->filter != NULL)
    {
        printf("%s\n", ofn->filter);
        fflush(stdout);
    }

    if (fgets(line, sizeof(line), stdin) == NULL)
    {
        return 0;
    }
    line[strcspn(line, "\r\n")] = '\0';
    if (line[0] == '\0')
    {
        return 0;
    }
    if ((ofn->flags & OFN_FILEMUSTEXIST) && access(line, F_OK) != 0)
    {
        return 0;
    }

    length = strlen(line);
    if (length > (size_t)ofn->maxFile - 1)
    {
        length = ofn->maxFile - 1;
    }
    memcpy(ofn->file, line, length);
    ofn->file[length] = '\0';
    return 1;
}
