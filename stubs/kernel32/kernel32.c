/* Stand-in for Windows' kernel32.dll on Linux: only SetConsoleCtrlHandler, whose handler is
 * called with 2 (the console close event) when the terminal hangs up (SIGHUP). Built as
 * kernel32.dll.so beside the program, a name .NET tries for "kernel32.dll". */
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <unistd.h>

typedef int (*handler_routine)(int event_type);

static handler_routine handler;
static int hangup_pipe[2];

static void on_hangup(int signal_number)
{
    char byte = 1;
    (void)signal_number;
    (void)write(hangup_pipe[1], &byte, 1);
}

static void *wait_for_hangup(void *unused)
{
    char byte;
    (void)unused;
    while (read(hangup_pipe[0], &byte, 1) != 1) { }
    /* A closed Windows console swallows output, while writing to a hung-up terminal fails. */
    int null_device = open("/dev/null", O_RDWR);
    for (int fd = 0; fd <= 2; fd++) {
        if (isatty(fd)) { dup2(null_device, fd); }
    }
    handler(2);
    /* End the process as the hangup would have. */
    signal(SIGHUP, SIG_DFL);
    raise(SIGHUP);
    return NULL;
}

int SetConsoleCtrlHandler(handler_routine routine, int add)
{
    pthread_t thread;
    struct sigaction action = { 0 };
    if (!add || handler != NULL || pipe(hangup_pipe) != 0) { return 0; }
    handler = routine;
    action.sa_handler = on_hangup;
    sigemptyset(&action.sa_mask);
    if (sigaction(SIGHUP, &action, NULL) != 0) { return 0; }
    return pthread_create(&thread, NULL, wait_for_hangup, NULL) == 0;
}
