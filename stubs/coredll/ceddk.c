/*
 * Stand-in for the Windows CE system library CEDDK.dll: CalibrateStallCounter and
 * StallExecution, built as libCEDDK.dll.so so that DllImport("CEDDK.dll") finds it.
 * StallExecution busy-waits on the monotonic clock, so it needs no calibration.
 */
#include <stdint.h>
#include <time.h>

void CalibrateStallCounter(void)
{
}

void StallExecution(uint32_t microseconds)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    int64_t end = (int64_t)now.tv_sec * 1000000000LL + now.tv_nsec + (int64_t)microseconds * 1000LL;
    do {
        clock_gettime(CLOCK_MONOTONIC, &now);
    } while ((int64_t)now.tv_sec * 1000000000LL + now.tv_nsec < end);
}
