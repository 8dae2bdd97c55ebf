#!/usr/bin/env python3
"""Stand-in for the LORMERIA inclinometer (a device; not rebuilt): a pseudo-terminal linked where Mono lists serial ports.

Usage: inclinometer.py MODE ID ANGLES_FILE [LINK]
  MODE         command: a line CALL<ID> is answered with one reading, any other line gets no answer
               polling: a reading about every 40 ms, unasked
  ID           the device's two-digit id, e.g. 00
  ANGLES_FILE  holds the X and Y angles in degrees, e.g. "12.34 -5.67" (writing it tilts the device)
  LINK         where the port shows up (default /dev/ttyUSB0)
A reading is one line "<x>,<y>\n", each angle with sign and two decimals, e.g. "+12.34,-05.67".
"""
import fcntl
import os
import select
import signal
import struct
import sys
import termios
import tty

mode, device_id, angles_file = sys.argv[1:4]
link = sys.argv[4] if len(sys.argv) > 4 else "/dev/ttyUSB0"


last = b""


def reading():
    global last
    try:
        with open(angles_file) as f:
            x, y = f.read().replace(",", " ").split()[:2]
        last = ("%+06.2f,%+06.2f\n" % (float(x), float(y))).encode()
    except ValueError:  # caught half-written: the device holds still
        pass
    return last


master, slave = os.openpty()  # holding the slave end open keeps the pty alive while the program closes and reopens it
tty.setraw(slave)
if os.path.lexists(link):
    os.remove(link)
os.symlink(os.ttyname(slave), link)
signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))  # removes the link on the way out
print("inclinometer: %s mode, id %s, on %s" % (mode, device_id, link), flush=True)
try:
    received = b""
    while True:
        ready, _, _ = select.select([master], [], [], 0.04)
        if ready:
            received += os.read(master, 1024)
            *lines, received = received.split(b"\n")
            for line in lines:
                if mode == "command" and line.strip() == b"CALL" + device_id.encode():
                    os.write(master, reading())
        elif mode == "polling":
            pending = struct.unpack("i", fcntl.ioctl(slave, termios.FIONREAD, b"\0" * 4))[0]
            if pending > 2048:  # nobody reads the port: drop the old readings rather than block
                termios.tcflush(slave, termios.TCIFLUSH)
            os.write(master, reading())
finally:
    os.remove(link)
