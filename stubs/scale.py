#!/usr/bin/env python3
"""Stand-in for the electronic scale that PortUtil2 reads on a serial port.

Usage: scale.py LINK WEIGHT

Opens a pseudo-terminal in raw mode, links its slave side at LINK, and writes the scale's
six-byte frame for WEIGHT every 100 ms until it is stopped: FF, 00, the six BCD digits of the
weight (three before the point, three after) in three bytes with the lowest pair first, then 00.
So 123.456 gives FF 00 56 34 12 00.
"""
import os
import signal
import sys
import time
import tty


def frame(weight):
    digits = ("%07.3f" % float(weight)).replace(".", "")
    return bytes([0xFF, 0x00, int(digits[4:6], 16), int(digits[2:4], 16), int(digits[0:2], 16), 0x00])


def main():
    link, weight = sys.argv[1], sys.argv[2]
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    data = frame(weight)
    try:
        while True:
            os.write(master, data)
            time.sleep(0.1)
    finally:
        os.remove(link)


if __name__ == "__main__":
    main()
