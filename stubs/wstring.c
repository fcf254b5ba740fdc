/*
 * Stand-in for the C++ runtime's std::wstring calls that the program makes: assigning a string
 * from characters (AssignWideString), reading them (GetWideStringChars) and destroying it
 * (DestroyWideString). Windows' wide characters are 16 bits, so the string holds UTF-16 units.
 * An all-zero string is the empty one.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    uint16_t *chars;
    size_t length;
} WideString;

WideString *AssignWideString(WideString *string, const uint16_t *chars)
{
    size_t length = 0;
    while (chars[length] != 0)
        length++;
    uint16_t *copy = malloc((length + 1) * sizeof *copy);
    memcpy(copy, chars, (length + 1) * sizeof *copy);
    free(string->chars);
    string->chars = copy;
    string->length = length;
    return string;
}

const uint16_t *GetWideStringChars(const WideString *string)
{
    static const uint16_t empty = 0;
    return string->chars != NULL ? string->chars : &empty;
}

void DestroyWideString(WideString *string)
{
    free(string->chars);
    string->chars = NULL;
    string->length = 0;
}
