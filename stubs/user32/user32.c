/* Stand-in for the caret functions of the Windows user32 library that the add-in's Helpers/TextBoxUtils
   imports: Mono has no user32 on this platform. Built as libuser32.so next to the add-in; it keeps the
   caret position that SetCaretPos sets and GetCaretPos reads back. */
typedef struct { int x, y; } POINT;
static POINT caret;

int GetCaretPos(POINT *p) { *p = caret; return 1; }
int SetCaretPos(int x, int y) { caret.x = x; caret.y = y; return 1; }
int ShowCaret(void *hwnd) { return 1; }
int CreateCaret(void *hwnd, void *bitmap, int width, int height) { return 1; }
