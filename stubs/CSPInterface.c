/* Stand-in for the native CSPInterface.dll and its probes: one simulated gamma probe is found on each
   medium searched, measuring the field in CSP_STUB_RATE ("channel0,channel1"; unset: 1,0). CSP_CTL.h
   mirrors the enums and structs of src/CSP_CTL.cs (see CSP_CTL.awk). */
#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#include "CSP_CTL.h"

enum { CSP_QUEUE_SCAN = CSP_QUEUE_CARD, CSP_QUEUE_SUPREP, CSP_QUEUES };
#define CH(c, i) (*((i) ? &(c).Value1 : &(c).Value0)) /* channel i of a CSP_TWO_CHANNEL */

/* A medium to search on, and the probe found there once handle is set. */
typedef struct {
	CSP_MEDIUM medium;
	void *handle;
	CSP_PROBE probe;
	int32_t state, probeStatus, link; /* link: the RF link's state */
	uint32_t count;                   /* measures since connecting */
	CSP_MEASURE_OBJ last;             /* none yet while its hCSPDevice is NULL */
	CSP_STATUS_OBJ status;
	CSP_ALARM_OBJ alerts[2];          /* the last alert and alarm messages */
} SLOT;

static int opened, searching, logging;
static int32_t logLevel;
static char logPath[4096];
static SLOT *slots;
static size_t nslots;
static uintptr_t lastHandle;
static struct { unsigned char *data; size_t count; } queues[CSP_QUEUES];

static SYSTEMTIME now(void)
{
	struct timespec ts;
	struct tm tm;
	clock_gettime(CLOCK_REALTIME, &ts);
	gmtime_r(&ts.tv_sec, &tm);
	return (SYSTEMTIME){tm.tm_year + 1900, tm.tm_mon + 1, tm.tm_wday, tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec,
		ts.tv_nsec / 1000000};
}

static void push(int q, const void *message, size_t size)
{
	queues[q].data = realloc(queues[q].data, (queues[q].count + 1) * size);
	memcpy(queues[q].data + queues[q].count++ * size, message, size);
}

/* Pops the oldest message; returns how many the queue held, that one included. */
static uint32_t pop(int q, void *message, size_t size)
{
	uint32_t held = queues[q].count;
	if (held) {
		memcpy(message, queues[q].data, size);
		memmove(queues[q].data, queues[q].data + size, --queues[q].count * size);
	}
	return held;
}

/* UTF-16 to UTF-8, for the basic plane. */
static void to_utf8(char *dst, size_t capacity, const TCHAR *src, size_t length)
{
	for (char *end = dst + capacity - 3; src && length-- && *src && dst < end; src++) {
		if (*src >= 0x800) *dst++ = 0xE0 | *src >> 12, *dst++ = 0x80 | (*src >> 6 & 0x3F);
		else if (*src >= 0x80) *dst++ = 0xC0 | *src >> 6;
		*dst++ = *src < 0x80 ? *src : 0x80 | (*src & 0x3F);
	}
	*dst = 0;
}

static int is_ip(int32_t type) { return type >= CSP_MEDIUM_LAN && type <= CSP_MEDIUM_ETHERNET; }

/* The port name or the address that tells a medium. */
static char *medium_name(const CSP_MEDIUM *m, char name[48])
{
	to_utf8(name, 48, is_ip(m->MediumType) ? m->IP_Address : m->NameSerial, is_ip(m->MediumType) ? 15 : 12);
	return name;
}

static SLOT *find_medium(const CSP_MEDIUM *m)
{
	char a[48], b[48];
	for (SLOT *s = slots; s < slots + nslots; s++)
		if (s->medium.MediumType == m->MediumType && !strcmp(medium_name(&s->medium, a), medium_name(m, b))) return s;
	return NULL;
}

static void scan_message(int32_t event)
{
	CSP_SCAN_OBJ m = {now(), event};
	push(CSP_QUEUE_SCAN, &m, sizeof m);
}

static void connect_message(SLOT *s, int32_t event)
{
	CSP_EVENT_OBJ m = {s->handle, now(), event, s->probeStatus, s->medium, s->probe};
	m.Medium.ConnectionState = s->state;
	push(CSP_QUEUE_CONNECT, &m, sizeof m);
}

static void suprep_message(SLOT *s, int32_t event)
{
	CSP_SUPREP_OBJ m = {s->handle, now(), event, CSPTYPE_RF_DEVICE_SUP, s->medium};
	m.Medium.ConnectionState = s->link;
	push(CSP_QUEUE_SUPREP, &m, sizeof m);
}

/* Brings the status up to the last measure and settings; a message with event, or if -1 on a change. */
static void update_status(SLOT *s, int32_t event)
{
	CSP_TWO_CHANNEL sat = s->probe.StatusSetting.SatThreshold, value = s->last.SmoothedValue;
	int sat0 = sat.Value0 != 0 && value.Value0 >= sat.Value0, sat1 = sat.Value1 != 0 && value.Value1 >= sat.Value1;
	int32_t was = s->status.Status;
	s->status = (CSP_STATUS_OBJ){s->handle, now(), sat0 || sat1 ? CSPTYPE_STATUS_SAT_CPT : CSPTYPE_STATUS_OK,
		value, sat, s->probe.MeasureSetting.Unit, event < 0 ? CSP_EVENT_UPDATE_OBJ : event, sat0, sat1};
	if (event >= 0 || s->status.Status != was) push(CSP_QUEUE_STATUS, &s->status, sizeof s->status);
}

static void find_probe(SLOT *s)
{
	s->handle = s->alerts[0].hCSPDevice = s->alerts[1].hCSPDevice = (void *)++lastHandle;
	s->state = s->link = CSP_CONNECTION_DISCONNECT;
	s->probe = (CSP_PROBE){.SerialNumber = lastHandle, .RadiationType0 = GAMMA, .RadiationType1 = RADIATION_NONE,
		.CodeName = CSPTYPE_NAME_SG, .StatusSetting = {1000},
		.MeasureSetting = {CSPTYPE_UNIT_GAMMA_SI_SvpH, 1000, SCHEDULER_NORMAL},
		.SupportedUnits = {0xFFC0}}; /* unit codes 0x06 to 0x0F */
	update_status(s, -1);
	connect_message(s, CSP_EVENT_NEW_OBJ);
	if (s->medium.MediumType == CSP_MEDIUM_RF) suprep_message(s, CSP_EVENT_NEW_OBJ);
}

/* Raises (NEW_OBJ) or clears (DELETED_OBJ) the alert (kind 0) or the alarm (kind 1) of a probe. */
static void check_alarm(SLOT *s, int kind, CSP_TWO_CHANNEL threshold)
{
	CSP_ALARM_OBJ *a = &s->alerts[kind];
	int raised = a->AlarmType && a->Event == CSP_EVENT_NEW_OBJ, reached = 0, held = 0;
	for (int i = 0; i < 2; i++) {
		float value = CH(s->last.SmoothedValue, i), limit = CH(threshold, i);
		reached |= limit != 0 && value >= limit;
		held |= limit != 0 && value >= limit - s->probe.AlarmSetting.Hysteresis;
	}
	if (raised ? held : !reached) return;
	*a = (CSP_ALARM_OBJ){s->handle, now(), raised ? CSP_EVENT_DELETED_OBJ : CSP_EVENT_NEW_OBJ,
		kind ? HIGH_ALARM_TYPE : ALERT_ALARM_TYPE, s->last.SmoothedValue, threshold, s->last.Unit};
	push(kind ? CSP_QUEUE_ALARM : CSP_QUEUE_ALERT, a, sizeof *a);
}

static void measure(SLOT *s)
{
	uint32_t n = ++s->count, time = n * s->probe.MeasureSetting.NotifyPeriod;
	CSP_TWO_CHANNEL field = {1, 0}, sum = s->last.IntegratedValue, max = s->last.MaxValue, smoothed;
	const char *rate = getenv("CSP_STUB_RATE");
	if (rate) sscanf(rate, "%f,%f", &field.Value0, &field.Value1);
	for (int i = 0; i < 2; i++) {
		CH(sum, i) = (n > 1 ? CH(sum, i) : 0) + CH(field, i) * s->probe.MeasureSetting.NotifyPeriod / 1000;
		CH(max, i) = n > 1 && CH(max, i) > CH(field, i) ? CH(max, i) : CH(field, i);
		CH(smoothed, i) = CH(sum, i) / (time / 1000.0f);
	}
	s->last = (CSP_MEASURE_OBJ){s->handle, now(), field, sum, smoothed, smoothed, {n, n}, max, {1, 1}, 0,
		s->probe.MeasureSetting.Unit, time, s->probe.RadiationType0, s->probe.RadiationType1};
	push(CSP_QUEUE_MESURE, &s->last, sizeof s->last);
	update_status(s, -1);
	check_alarm(s, 0, s->probe.AlarmSetting.AlertThreshold);
	check_alarm(s, 1, s->probe.AlarmSetting.AlarmThreshold);
}

static int has_unit(const CSP_PROBE *p, int32_t unit) { return unit >= 0 && unit < 32 && p->SupportedUnits.UnitMask >> unit & 1; }

#define D 0x80000000u /* the code takes a device */
/* What each code takes, by group (read, write, action) and number from 1: D, | its in-buffer's size. */
static const uint32_t takes[3][10] = {
	{0, D, D, D, 0, D, D, D, D, D},
	{sizeof(CSP_MEDIUM), D | sizeof(CSPCTL_PARAM_MEASURE), D | sizeof(CSPCTL_PARAM_STATUS), D | sizeof(int32_t),
		D | sizeof(CSPCTL_PARAM_ALARM), D, D, D, D},
	{sizeof(int32_t), 0, D, D, D, D, D | sizeof(int32_t), D | sizeof(int32_t), sizeof(CSP_MEDIUM)},
};
/* The size of what each read gives (for the two lists, of one item). */
static const uint32_t gives[10] = {sizeof(CSP_MEDIUM), sizeof(CSPCTL_PARAM_MEASURE), sizeof(CSPCTL_PARAM_STATUS),
	sizeof(CSPCTL_PARAM_ALARM), sizeof(void *), sizeof(CSP_MEASURE_OBJ), sizeof(CSP_MEASURE_OBJ), sizeof(CSP_STATUS_OBJ),
	sizeof(CSP_ALARM_OBJ), sizeof(CSP_ALARM_OBJ)};

#define GIVE(value) (memcpy(out, &(value), sizeof(value)), CSPCTL_ERR_NONE)

/* The work of a function code whose arguments have passed the general rules. */
static int32_t run(int32_t code, SLOT *s, const void *in, int32_t arg, void *out)
{
	CSP_PROBE *p = s ? &s->probe : NULL;
	const CSP_MEDIUM *medium = in;
	const CSPCTL_PARAM_MEASURE *measureParam = in;
	const CSPCTL_PARAM_ALARM *alarmParam = in;
	CSP_MEASURE_OBJ last;
	char name[48];
	struct in_addr address;
	int32_t unit;
	switch (code) {
	case CSPCTL_FCT_WRITE_SEARCH_CSPDEVICE_PARAM:
		medium_name(medium, name);
		if (medium->MediumType < CSP_MEDIUM_SERIAL || medium->MediumType > CSP_MEDIUM_RF)
			return CSPCTL_ERR_ARG_INVALID_CSPMEDIUM_TYPE;
		if (is_ip(medium->MediumType) && inet_pton(AF_INET, name, &address) != 1) return CSPCTL_ERR_ARG_INVALID_IP;
		if (!name[0]) return CSPCTL_ERR_ARG_INVALID_COM;
		if (find_medium(medium)) return CSPCTL_ERR_ALREADY_EXISTING;
		slots = realloc(slots, ++nslots * sizeof *slots);
		s = memset(slots + nslots - 1, 0, sizeof *slots);
		s->medium = *medium;
		if (searching) find_probe(s);
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_READ_SEARCH_CSPDEVICE_PARAM:
		for (size_t i = 0; i < nslots; i++) ((CSP_MEDIUM *)out)[i] = slots[i].medium;
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_ACTION_REMOVE_SEARCH_CSPDEVICE_PARAM:
		if (!(s = find_medium(medium))) return CSPCTL_ERR_ARG;
		if (s->handle) connect_message(s, CSP_EVENT_DELETED_OBJ);
		memmove(s, s + 1, (slots + --nslots - s) * sizeof *s);
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_ACTION_START_SEARCH_CSPDEVICE:
		if (searching) return CSPCTL_ERR_ALREADY_SEARCHING;
		if (!nslots) return CSPCTL_ERR_NO_COMM_CHANNEL;
		scan_message(CSP_SCAN_START);
		for (size_t i = 0; i < nslots; i++)
			if (!slots[i].handle) find_probe(&slots[i]);
		if (!(searching = arg == PERMANENT_SEARCH)) scan_message(CSP_SCAN_END);
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_ACTION_STOP_SEARCH_CSPDEVICE:
		if (!searching) return CSPCTL_ERR_ALREADY_NOT_SEARCHING;
		searching = 0;
		scan_message(CSP_SCAN_END);
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_READ_CSPDEVICE_LIST:
		for (size_t i = 0, n = 0; i < nslots; i++)
			if (slots[i].handle) ((void **)out)[n++] = slots[i].handle;
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_ACTION_CONNECT_PROBE:
		if (s->state == CSP_CONNECTION_CONNECT) return CSPCTL_ERR_ALREADY_RUNNING;
		s->state = CSP_CONNECTION_CONNECT;
		s->probeStatus = CSP_PROBE_VALID;
		s->count = 0;
		update_status(s, CSP_EVENT_NEW_OBJ);
		connect_message(s, CSP_EVENT_UPDATE_OBJ);
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_ACTION_DISCONNECT_PROBE:
		if (s->state == CSP_CONNECTION_DISCONNECT) return CSPCTL_ERR_ALREADY_STOPPED;
		s->state = CSP_CONNECTION_DISCONNECT;
		connect_message(s, CSP_EVENT_UPDATE_OBJ);
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_READ_MEASURE_PARAM: return GIVE(p->MeasureSetting);
	case CSPCTL_FCT_READ_STATUS_PARAM: return GIVE(p->StatusSetting);
	case CSPCTL_FCT_READ_BOTH_ALARM_PARAM: return GIVE(p->AlarmSetting);
	case CSPCTL_FCT_READ_CURRENT_STATUS: return GIVE(s->status);
	case CSPCTL_FCT_READ_LAST_ALERT: return GIVE(s->alerts[0]);
	case CSPCTL_FCT_READ_LAST_ALARM: return GIVE(s->alerts[1]);
	case CSPCTL_FCT_WRITE_MEASURE_PARAM:
		if (!has_unit(p, measureParam->Unit)) return CSPCTL_ERR_ARG_UNIT;
		if (!measureParam->NotifyPeriod) return CSPCTL_ERR_ARG_NOTIFY_INVALID;
		p->MeasureSetting = *measureParam;
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_WRITE_STATUS_PARAM:
		if (!((const CSPCTL_PARAM_STATUS *)in)->NotifyPeriod) return CSPCTL_ERR_ARG_NOTIFY_INVALID;
		p->StatusSetting = *(const CSPCTL_PARAM_STATUS *)in;
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_WRITE_BOTH_ALARM_PARAM:
		for (int i = 0; i < 2; i++) {
			float alertThreshold = CH(alarmParam->AlertThreshold, i), alarmThreshold = CH(alarmParam->AlarmThreshold, i);
			if (alertThreshold < 0) return CSPCTL_ERR_ARG_ALERT_THRESHOLD;
			if (alarmThreshold < 0 || (alarmThreshold != 0 && alarmThreshold < alertThreshold)) return CSPCTL_ERR_ARG_ALARM_THRESHOLD;
		}
		if (alarmParam->Hysteresis < 0) return CSPCTL_ERR_ARG_HYSTERESIS;
		p->AlarmSetting = *alarmParam;
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_WRITE_SET_UNIT_PARAM:
	case CSPCTL_FCT_ACTION_SET_UNIT_SYSTEM:
		/* a quantity's SI unit code is even, its US code the next odd one */
		unit = code == CSPCTL_FCT_WRITE_SET_UNIT_PARAM ? arg : (p->MeasureSetting.Unit & ~1) | arg;
		if (code == CSPCTL_FCT_ACTION_SET_UNIT_SYSTEM && (arg & ~1 || !has_unit(p, unit))) return CSPCTL_ERR_SET_UNIT_SYSTEM;
		if (!has_unit(p, unit)) return CSPCTL_ERR_ARG_UNIT;
		p->MeasureSetting.Unit = unit;
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_ACTION_SET_DETECTION_TYPE:
		if (arg < ALPHA || arg > ALPHA_BETA) return CSPCTL_ERR_ARG;
		p->RadiationType0 = arg;
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_READ_CURRENT_MEASURE:
		if (s->state != CSP_CONNECTION_CONNECT) return CSPCTL_ERR_NO_PROBE;
		measure(s);
		return GIVE(s->last);
	case CSPCTL_FCT_READ_LAST_MEASURE:
		last = s->last;
		last.IsLastMeasure = 1;
		return last.hCSPDevice ? GIVE(last) : CSPCTL_ERR_NO_PROBE;
	case CSPCTL_FCT_ACTION_CONNECT_CSPCOM:
	case CSPCTL_FCT_ACTION_DISCONNECT_CSPCOM:
		if (s->medium.MediumType != CSP_MEDIUM_RF) return CSPCTL_ERR_NO_COMM_CHANNEL;
		s->link = code == CSPCTL_FCT_ACTION_CONNECT_CSPCOM ? CSP_CONNECTION_CONNECT : CSP_CONNECTION_DISCONNECT;
		suprep_message(s, CSP_EVENT_UPDATE_OBJ);
		return CSPCTL_ERR_NONE;
	case CSPCTL_FCT_WRITE_START_NETWORK:
	case CSPCTL_FCT_WRITE_START_NETWORK_BROADCAST:
		if (p->MeasureSetting.Scheduler != SCHEDULER_NORMAL) return CSPCTL_ERR_ALREADY_RUNNING;
		p->MeasureSetting.Scheduler = code == CSPCTL_FCT_WRITE_START_NETWORK ? SCHEDULER_NETWORK : SCHEDULER_NETWORK_BROADCAST;
		return CSPCTL_ERR_NONE;
	default: /* CSPCTL_FCT_WRITE_STOP_NETWORK and CSPCTL_FCT_WRITE_STOP_NETWORK_BROADCAST */
		if (p->MeasureSetting.Scheduler == SCHEDULER_NORMAL) return CSPCTL_ERR_ALREADY_STOPPED;
		p->MeasureSetting.Scheduler = SCHEDULER_NORMAL;
		return CSPCTL_ERR_NONE;
	}
}

/* The general rules every function code keeps, then its work. */
static int32_t control(void *hCSPDevice, int32_t code, void *in, uint32_t inSize, void *out, uint32_t outSize,
	uint32_t *bytesReturned)
{
	uint32_t group = (uint32_t)(code >> 28) - 1, number = (code & 0xFFFFFFF) - 1, need = 0, take, items = 1;
	SLOT *s = NULL;
	for (size_t i = 0; hCSPDevice && i < nslots; i++)
		if (slots[i].handle == hCSPDevice) s = &slots[i];
	*bytesReturned = 0;
	if (!opened) return CSPCTL_ERR_INIT;
	if (group > 2 || number >= (group ? 9u : 10u)) return CSPCTL_ERR_ARG_FCT_CODE;
	take = takes[group][number];
	if (take & D && !s) return CSPCTL_ERR_ARG_HANDLE;
	if (take & ~D && !in) return CSPCTL_ERR_ARG_BUF_IN;
	if (take & ~D && inSize != (take & ~D)) return CSPCTL_ERR_ARG_BUF_IN_SIZE;
	if (group == 0) {
		if (code == CSPCTL_FCT_READ_SEARCH_CSPDEVICE_PARAM || code == CSPCTL_FCT_READ_CSPDEVICE_LIST)
			for (size_t i = items = 0; i < nslots; i++) items += code == CSPCTL_FCT_READ_SEARCH_CSPDEVICE_PARAM || slots[i].handle;
		*bytesReturned = need = gives[number] * items;
		if (!out || outSize < need) return out ? CSPCTL_ERR_ARG_BUF_OUT_SIZE : CSPCTL_ERR_ARG_BUF_OUT;
	}
	int32_t err = run(code, s, in, (take & ~D) == sizeof(int32_t) ? *(int32_t *)in : 0, out);
	*bytesReturned = err ? 0 : need;
	return err;
}

int32_t CSPIoControl(void *hCSPDevice, int32_t code, void *in, uint32_t inSize, void *out, uint32_t outSize,
	uint32_t *bytesReturned)
{
	int32_t err = control(hCSPDevice, code, in, inSize, out, outSize, bytesReturned);
	time_t t = time(NULL);
	char stamp[32];
	FILE *f;
	if (logging && (err ? CSP_LOG_WARNING : CSP_LOG_DEBUG) >= logLevel && (f = fopen(logPath, "a"))) {
		strftime(stamp, sizeof stamp, "%F %T UTC", gmtime(&t));
		fprintf(f, "%s %s INTERFACE 0x%08X %d\n", stamp, err ? "WARNING" : "DEBUG", (unsigned)code, err);
		fclose(f);
	}
	return err;
}

int32_t CSPOpen(void)
{
	if (opened) return CSPCTL_ERR_ALREADY_RUNNING;
	opened = 1;
	return CSPCTL_ERR_NONE;
}

void CSPClose(void)
{
	free(slots);
	slots = NULL;
	nslots = lastHandle = opened = searching = 0;
	for (int q = 0; q < CSP_QUEUES; q++) free(queues[q].data), queues[q].data = NULL, queues[q].count = 0;
}

void CSPLogConfigure(const TCHAR *fileName, int32_t maxLevel)
{
	to_utf8(logPath, sizeof logPath, fileName, SIZE_MAX);
	logLevel = maxLevel;
}

void CSPLogStart(void) { logging = 1; }

void CSPLogPause(void) { logging = 0; }

#define GETTER(name, type, queue) \
	uint32_t name(type *m) { return pop(queue, m, sizeof *m); }
GETTER(GetCSPScanMessage, CSP_SCAN_OBJ, CSP_QUEUE_SCAN)
GETTER(GetCSPConnectMessage, CSP_EVENT_OBJ, CSP_QUEUE_CONNECT)
GETTER(GetCSPSupRepMessage, CSP_SUPREP_OBJ, CSP_QUEUE_SUPREP)
GETTER(GetCSPAlarmMessage, CSP_ALARM_OBJ, CSP_QUEUE_ALARM)
GETTER(GetCSPAlertMessage, CSP_ALARM_OBJ, CSP_QUEUE_ALERT)
GETTER(GetCSPStatusMessage, CSP_STATUS_OBJ, CSP_QUEUE_STATUS)

/* Polling an empty measure queue stands for one notify period: each connected probe measures first. */
uint32_t GetCSPMeasureMessage(CSP_MEASURE_OBJ *m)
{
	if (!queues[CSP_QUEUE_MESURE].count)
		for (size_t i = 0; i < nslots; i++)
			if (slots[i].handle && slots[i].state == CSP_CONNECTION_CONNECT) measure(&slots[i]);
	return pop(CSP_QUEUE_MESURE, m, sizeof *m);
}
