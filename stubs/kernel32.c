/*
 * Stand-in for Windows' kernel32.dll, which these Linux machines lack: only MoveFileEx, the one
 * call FileUtils.DeleteFolderOnReboot makes, with UTF-16 strings. Windows keeps delay-until-reboot
 * requests in PendingFileRenameOperations; this stand-in appends each such path, one a line in
 * UTF-8, to the file of that name in the temp folder ($TMPDIR, else /tmp), and returns true.
 * Other moves are not done and return false. The test project builds it with gcc and copies it
 * beside the tests as kernel32.dll.
 */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>

#define MOVEFILE_DELAY_UNTIL_REBOOT 4

/* Writes a UTF-16 string as UTF-8. */
static void write_utf8(FILE *file, const uint16_t *text)
{
    for (; *text; text++) {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        if (c < 0x80) {
            fputc((int)c, file);
        } else if (c < 0x800) {
            fputc(0xC0 | (c >> 6), file);
            fputc(0x80 | (c & 0x3F), file);
        } else if (c < 0x10000) {
            fputc(0xE0 | (c >> 12), file);
            fputc(0x80 | ((c >> 6) & 0x3F), file);
            fputc(0x80 | (c & 0x3F), file);
        } else {
            fputc(0xF0 | (c >> 18), file);
            fputc(0x80 | ((c >> 12) & 0x3F), file);
            fputc(0x80 | ((c >> 6) & 0x3F), file);
            fputc(0x80 | (c & 0x3F), file);
        }
    }
}

int MoveFileEx(const uint16_t *existingFileName, const uint16_t *newFileName, uint32_t flags)
{
    if (!(flags & MOVEFILE_DELAY_UNTIL_REBOOT) || newFileName != NULL)
        return 0;
    const char *folder = getenv("TMPDIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/PendingFileRenameOperations", folder && *folder ? folder : "/tmp");
    FILE *file = fopen(path, "a");
    if (file == NULL)
        return 0;
    write_utf8(file, existingFileName);
    fputc('\n', file);
    fclose(file);
    return 1;
}
