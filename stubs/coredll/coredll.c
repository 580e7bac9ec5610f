/*
 * Stand-in for the Windows CE system library coredll.dll: the kernel event calls CreateEvent,
 * EventModify, WaitForSingleObject and WaitForMultipleObjects, built as libcoredll.dll.so so
 * that DllImport("coredll.dll") finds it. Events live in this process; the same name gives the
 * same event.
 */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <time.h>
#include <errno.h>

#define MAX_EVENTS 4096
#define MAX_NAME 128
#define MAX_WAIT_OBJECTS 64
#define WAIT_OBJECT_0 0u
#define WAIT_TIMEOUT 0x102u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu

typedef struct {
    char name[MAX_NAME];
    int manual_reset;
    int signaled;
    unsigned long pulses; /* counts pulses, so a waiter present at a pulse sees it */
} event_t;

static event_t events[MAX_EVENTS];
static int event_count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static void init_cond(void)
{
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&changed, &attr);
    pthread_condattr_destroy(&attr);
}

/* Handles are event index + 1, so no handle is 0 (NULL means failure). */
static event_t *lookup(void *handle)
{
    intptr_t index = (intptr_t)handle - 1;
    return (index >= 0 && index < event_count) ? &events[index] : NULL;
}

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    (void)attributes;
    pthread_once(&once, init_cond);
    pthread_mutex_lock(&lock);
    intptr_t handle = 0;
    if (name != NULL && name[0] != '\0') {
        for (int i = 0; i < event_count; i++) {
            if (strncmp(events[i].name, name, MAX_NAME) == 0) {
                handle = i + 1;
                break;
            }
        }
    }
    if (handle == 0 && event_count < MAX_EVENTS) {
        event_t *e = &events[event_count];
        memset(e, 0, sizeof(*e));
        if (name != NULL)
            strncpy(e->name, name, MAX_NAME - 1);
        e->manual_reset = manualReset != 0;
        e->signaled = initialState != 0;
        handle = ++event_count;
    }
    pthread_mutex_unlock(&lock);
    return (void *)handle;
}

/* function: 1 pulse, 2 reset, 3 set. Returns nonzero on success. */
int EventModify(void *handle, unsigned int function)
{
    pthread_once(&once, init_cond);
    pthread_mutex_lock(&lock);
    event_t *e = lookup(handle);
    int ok = e != NULL && function >= 1 && function <= 3;
    if (ok) {
        if (function == 1)
            e->pulses++;
        else
            e->signaled = function == 3;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

static void deadline_after(unsigned int ms, struct timespec *ts)
{
    clock_gettime(CLOCK_MONOTONIC, ts);
    ts->tv_sec += ms / 1000;
    ts->tv_nsec += (long)(ms % 1000) * 1000000L;
    if (ts->tv_nsec >= 1000000000L) {
        ts->tv_sec++;
        ts->tv_nsec -= 1000000000L;
    }
}

/* Takes a signaled (or pulsed) event: an auto-reset event is reset by the wait that takes it. */
static int take(event_t *e, unsigned long pulses_seen)
{
    if (e->signaled) {
        if (!e->manual_reset)
            e->signaled = 0;
        return 1;
    }
    return e->pulses != pulses_seen;
}

unsigned int WaitForMultipleObjects(unsigned int count, void **handles, int waitAll, unsigned int ms)
{
    if (count == 0 || count > MAX_WAIT_OBJECTS)
        return WAIT_FAILED;
    pthread_once(&once, init_cond);
    struct timespec deadline;
    if (ms != INFINITE)
        deadline_after(ms, &deadline);
    unsigned long pulses[MAX_WAIT_OBJECTS];

    pthread_mutex_lock(&lock);
    for (unsigned int i = 0; i < count; i++) {
        event_t *e = lookup(handles[i]);
        if (e == NULL) {
            pthread_mutex_unlock(&lock);
            return WAIT_FAILED;
        }
        pulses[i] = e->pulses;
    }
    unsigned int result = WAIT_TIMEOUT;
    for (;;) {
        if (waitAll) {
            unsigned int ready = 0;
            for (unsigned int i = 0; i < count; i++) {
                event_t *e = lookup(handles[i]);
                ready += e->signaled || e->pulses != pulses[i];
            }
            if (ready == count) {
                for (unsigned int i = 0; i < count; i++)
                    take(lookup(handles[i]), pulses[i]);
                result = WAIT_OBJECT_0;
                break;
            }
        } else {
            for (unsigned int i = 0; i < count && result == WAIT_TIMEOUT; i++)
                if (take(lookup(handles[i]), pulses[i]))
                    result = WAIT_OBJECT_0 + i;
            if (result != WAIT_TIMEOUT)
                break;
        }
        if (ms == 0)
            break;
        int rc = ms == INFINITE ? pthread_cond_wait(&changed, &lock)
                                : pthread_cond_timedwait(&changed, &lock, &deadline);
        if (rc == ETIMEDOUT)
            ms = 0; /* one last look, then time out */
    }
    pthread_mutex_unlock(&lock);
    return result;
}

unsigned int WaitForSingleObject(void *handle, unsigned int ms)
{
    return WaitForMultipleObjects(1, &handle, 0, ms);
}
