/*
 * STAND-IN for the COBOL runtime's native library (cblrtsm.dll), which can't be had here: only the
 * entry point that the runtime calls, cobcancel. Natively built programs keep no state that this
 * stand-in could reset, so the cancel is done at once: 0, success.
 */
int cobcancel(const char *program)
{
    (void)program;
    return 0;
}
