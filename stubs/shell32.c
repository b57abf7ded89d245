/* Stand-in for the Windows shell's shell32.dll: there is no taskbar here that groups windows by app id. */
int SetCurrentProcessExplicitAppUserModelID(const unsigned short *appId) { return 0; }
