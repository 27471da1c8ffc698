/*
 * Stand-in for Windows' user32 under Mono: RegisterWindowMessage only. As on Windows, a name
 * gets the same id in every process, from the range 0xC000-0xFFFF (here a hash of the name).
 */
unsigned int RegisterWindowMessage(const char *name)
{
	unsigned int hash = 2166136261u;
	while (*name) {
		hash = (hash ^ (unsigned char)*name++) * 16777619u;
	}
	return 0xC000 + hash % 0x4000;
}
