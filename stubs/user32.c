/*
 * Stand-in for Windows' user32.dll, for running SimpleToDoList under Mono.
 * Built with the project into libuser32.so beside SimpleToDo.exe, where Mono
 * finds it for "user32.dll". It holds UnregisterHotKey only, the one entry
 * point that the program calls (Form1.closed). No hot key is ever registered
 * here, so there is none to free: it answers 0, as user32 does for an id
 * that is not registered.
 */
int UnregisterHotKey(void *hwnd, int id)
{
	(void)hwnd;
	(void)id;
	return 0;
}
