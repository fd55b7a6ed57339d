/* Stand-in for the two user32.dll calls that Form1 makes to drag its window. Windows' window
   manager is not rebuilt: under Mono this lets Form1's code run, and the window stays put. */

int ReleaseCapture(void)
{
    return 1;
}

void *SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    return 0;
}
