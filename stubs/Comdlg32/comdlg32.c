/* Stand-in for the Win32 Comdlg32.dll file dialogs. No one can click here, so the file the user
   chooses is given by the setting COMDLG32_FILE; unset or empty, the dialog is cancelled. */
#include <stdlib.h>
#include <string.h>

typedef struct {
    int structSize; void *dlgOwner, *instance; char *filter, *customFilter; int maxCustFilter, filterIndex;
    char *file; int maxFile; char *fileTitle; int maxFileTitle; char *initialDir, *title; int flags;
    short fileOffset, fileExtension; char *defExt; void *custData, *hook; char *templateName;
    void *reservedPtr; int reservedInt, flagsEx;
} OPENFILENAME;

static int choose(OPENFILENAME *ofn)
{
    const char *chosen = getenv("COMDLG32_FILE"), *name, *dot;
    if (!chosen || !*chosen || !ofn->file || (int)strlen(chosen) >= ofn->maxFile) return 0;
    strcpy(ofn->file, chosen);
    name = strrchr(chosen, '/');
    name = name ? name + 1 : chosen;
    if (ofn->fileTitle && (int)strlen(name) < ofn->maxFileTitle) strcpy(ofn->fileTitle, name);
    dot = strrchr(name, '.');
    ofn->fileOffset = (short)(name - chosen);
    ofn->fileExtension = dot ? (short)(dot + 1 - chosen) : 0;
    return 1;
}

int GetOpenFileName(OPENFILENAME *ofn) { return choose(ofn); }
int GetSaveFileName(OPENFILENAME *ofn) { return choose(ofn); }
