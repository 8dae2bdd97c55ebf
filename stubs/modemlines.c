/* Stand-in for a serial port's modem lines, preloaded with LD_PRELOAD under Mono.
   Mono's SerialPort.Open reads and sets the modem lines (TIOCMGET, TIOCMSET), which a
   pseudo-terminal lacks; where the kernel answers ENOTTY to those, this answers them
   from lines kept here, so the device stand-in's pty opens like a real port. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list ap;
	void *arg;
	int result;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result == -1 && errno == ENOTTY) {
		switch (request) {
		case TIOCMGET: *(int *)arg = lines; return 0;
		case TIOCMSET: lines = *(int *)arg; return 0;
		case TIOCMBIS: lines |= *(int *)arg; return 0;
		case TIOCMBIC: lines &= ~*(int *)arg; return 0;
		}
	}
	return result;
}
