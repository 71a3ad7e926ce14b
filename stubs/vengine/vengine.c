/*
 * Stand-in for the native server-list engine that BelbeTia.VEngineNet wraps: the C entry
 * points that its NativeMethods imports from "vengine" (libvengine.so beside the assemblies).
 *
 * The real engine asks a master server for a game's servers, then pings and queries each server.
 * Here a list source's master server is a fixture file under the engine's disk root,
 * <disk root>/<gamename>.servers, and each game server's answer is its line in that file:
 *     ip:port <TAB> ping in ms, or - when the server does not answer <TAB> key=value <TAB> ...
 * The file is read again on every query, so a changed line is seen by the next update. A
 * source's server filter keeps the lines whose values pass it ("numplayers > 0 and mapname = x").
 * Everything else is computed from what the engine is given: the server table with int and string
 * values, batch and single-server updates on a worker thread with progress and per-server
 * callbacks, the display (hard ping filter, client filter callback, sort keys or client sort
 * callback), extended values kept per ip:port, and save/load of the list under the disk root.
 * Addresses are IPv4 in network byte order (as inet_addr gives them), ports in host order.
 * The redial interval of a single-server update is in milliseconds.
 */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

enum { PINGED = 1, HAS_TLD = 2, HAS_FULL = 4, PING_FAILED = 8, QUERYING = 16, QUERY_FAILED = 32 };
enum { STEP_SOURCE = 1, STEP_PING = 2, STEP_TLD = 4, STEP_TLD_PING = 8, STEP_FULL = 16 };
enum { Q_PING, Q_TLD, Q_TLD_PING, Q_FULL, Q_FULL_PING };
enum { RULE_STRING, RULE_INT };          /* RuleStorageMethod */
enum { FROM_MASTER = 1, FROM_QUERY = 2 }; /* TldObtainFrom */
#define NOT_RESPONDING 65534
#define NOT_PINGED 65535

typedef struct { char *key; char *str; int num; int isInt; } Value;
typedef struct { Value *items; int count, cap; } Values;

typedef struct {
	uint32_t ip; uint16_t port; uint16_t ping; uint8_t state; int gameId;
	char gamename[64]; time_t updated; Values values;
} Server;

/* VEListSource and VEGM3ListSource: one object, counted by its managed owner and each engine. */
typedef struct {
	int refs; int dead; char *gamename; int serverType; char *fromGamename; char *fromKey;
	int fromVersion; char *filter; unsigned char getTld;
} Source;

typedef void (*TldCallback)(int serverIndex, const char *key, void *userData);
typedef struct { char *key; int storage; int sources; int def; TldCallback cb; void *userData; } Rule;

/* VECallbacksDispatch: the engine gets it as the async table and at +4 as the sync table. */
typedef struct {
	char reserved[16];
	void (*itemCountUpdated)(int);
	void (*visibleItemsUpdated)(int, int);
	void (*visibleItemUpdated)(int);
	void (*visibleRangeUpdated)(int, int);
	void (*selectedItemUpdated)(int);
	void (*batchUpdateProgress)(int, int);
	void (*fullDataUpdated)(int);
	unsigned char (*clientFilter)(void *, int);
	int (*clientSort)(void *, int, int);
} Dispatch;

typedef struct { uint32_t ip; uint16_t port; char *key; char *str; int num; int isInt; } Extended;
typedef struct { uint32_t ip; uint16_t port; int qtype; int retries; int interval; long long due; } Job;

/* Callbacks gathered under the lock and made after it is released. */
enum { EV_COUNT, EV_ITEMS, EV_ITEM, EV_RANGE, EV_SELECTED, EV_PROGRESS, EV_FULL, EV_TLD };
typedef struct { int kind, a, b; TldCallback cb; void *userData; char *key; } Event;
typedef struct { Event *items; int count, cap; } Events;

typedef struct {
	pthread_mutex_t lock; pthread_cond_t wake; pthread_t worker; int stop;
	Server *servers; int count, cap;
	int *display; int displayCount;
	Source **sources; int sourceCount;
	Rule *rules; int ruleCount;
	Extended *ext; int extCount, extCap;
	Job *jobs; int jobCount, jobCap;
	Dispatch *sync, *async;
	char **sortKeys; unsigned char *sortAsc; int sortCount; unsigned char useSortCallback;
	int maxPing, first, last, selected, packetsPerSecond, maxOutstanding;
	char *diskRoot;
	int batchSteps, batchRetries, batchPending; volatile int batchCancel;
} Engine;

static pthread_mutex_t sourcesLock = PTHREAD_MUTEX_INITIALIZER;

static char *copy_str(const char *s) { return s ? strdup(s) : NULL; }
static void *grow(void *p, int *cap, int need, size_t size)
{
	if (need <= *cap) return p;
	*cap = need * 2 + 8;
	return realloc(p, *cap * size);
}
static long long now_ms(void)
{
	struct timespec t; clock_gettime(CLOCK_REALTIME, &t);
	return (long long)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* ---- values ---- */
static Value *values_find(Values *v, const char *key)
{
	for (int i = 0; i < v->count; i++) if (!strcmp(v->items[i].key, key)) return &v->items[i];
	return NULL;
}
static Value *values_slot(Values *v, const char *key)
{
	Value *val = values_find(v, key);
	if (val) { free(val->str); val->str = NULL; return val; }
	v->items = grow(v->items, &v->cap, v->count + 1, sizeof(Value));
	val = &v->items[v->count++];
	memset(val, 0, sizeof *val); val->key = strdup(key);
	return val;
}
static void values_set(Values *v, const char *key, const char *str, int num, int isInt)
{
	Value *val = values_slot(v, key);
	val->isInt = isInt; val->num = num; val->str = isInt ? NULL : strdup(str ? str : "");
}
static void values_free(Values *v)
{
	for (int i = 0; i < v->count; i++) { free(v->items[i].key); free(v->items[i].str); }
	free(v->items); memset(v, 0, sizeof *v);
}
static int value_int(const Value *val) { return val->isInt ? val->num : atoi(val->str); }

/* ---- events ---- */
static void ev_add(Events *ev, int kind, int a, int b)
{
	ev->items = grow(ev->items, &ev->cap, ev->count + 1, sizeof(Event));
	Event *x = &ev->items[ev->count++];
	memset(x, 0, sizeof *x); x->kind = kind; x->a = a; x->b = b;
}
static void fire(Engine *e, Events *ev)
{
	pthread_mutex_lock(&e->lock);
	Dispatch *d = e->async;
	pthread_mutex_unlock(&e->lock);
	for (int i = 0; i < ev->count; i++) {
		Event *x = &ev->items[i];
		if (x->kind == EV_TLD) { x->cb(x->a, x->key, x->userData); free(x->key); continue; }
		if (!d) continue;
		switch (x->kind) {
		case EV_COUNT: d->itemCountUpdated(x->a); break;
		case EV_ITEMS: d->visibleItemsUpdated(x->a, x->b); break;
		case EV_ITEM: d->visibleItemUpdated(x->a); break;
		case EV_RANGE: d->visibleRangeUpdated(x->a, x->b); break;
		case EV_SELECTED: d->selectedItemUpdated(x->a); break;
		case EV_PROGRESS: d->batchUpdateProgress(x->a, x->b); break;
		case EV_FULL: d->fullDataUpdated(x->a); break;
		}
	}
	free(ev->items); memset(ev, 0, sizeof *ev);
}

/* ---- display ---- */
static int compare_values(Value *a, Value *b)
{
	if (!a || !b) return (a != NULL) - (b != NULL);
	char *endA, *endB;
	long na = a->isInt ? a->num : strtol(a->str, &endA, 10);
	long nb = b->isInt ? b->num : strtol(b->str, &endB, 10);
	if ((a->isInt || (*a->str && !*endA)) && (b->isInt || (*b->str && !*endB)))
		return (na > nb) - (na < nb);
	char bufA[16], bufB[16];
	if (a->isInt) snprintf(bufA, sizeof bufA, "%d", a->num);
	if (b->isInt) snprintf(bufB, sizeof bufB, "%d", b->num);
	return strcmp(a->isInt ? bufA : a->str, b->isInt ? bufB : b->str);
}
static int compare_servers(Engine *e, int a, int b)
{
	if (e->useSortCallback && e->sync) {
		int r = e->sync->clientSort(e, a, b);
		if (r) return r;
	} else {
		Server *sa = &e->servers[a], *sb = &e->servers[b];
		for (int k = 0; k < e->sortCount; k++) {
			const char *key = e->sortKeys[k];
			int r;
			if (!strcmp(key, "ping")) r = (int)sa->ping - (int)sb->ping;
			else if (!strcmp(key, "gamename")) r = strcmp(sa->gamename, sb->gamename);
			else r = compare_values(values_find(&sa->values, key), values_find(&sb->values, key));
			if (r) return e->sortAsc[k] ? r : -r;
		}
	}
	return a - b;
}
static void merge_sort(Engine *e, int *a, int *tmp, int n)
{
	if (n < 2) return;
	int h = n / 2, i = 0, j = h, k = 0;
	merge_sort(e, a, tmp, h); merge_sort(e, a + h, tmp, n - h);
	while (i < h && j < n) tmp[k++] = compare_servers(e, a[i], a[j]) <= 0 ? a[i++] : a[j++];
	while (i < h) tmp[k++] = a[i++];
	while (j < n) tmp[k++] = a[j++];
	memcpy(a, tmp, n * sizeof(int));
}
/* Called with the lock held; the sync callbacks run inline on this thread. */
static void rebuild_display(Engine *e, Events *ev, int reportView)
{
	int old = e->displayCount, n = 0;
	e->display = realloc(e->display, (e->count + 1) * sizeof(int));
	for (int i = 0; i < e->count; i++) {
		uint16_t ping = e->servers[i].ping;
		if (e->maxPing > 0 && ping != NOT_PINGED && ping > e->maxPing) continue;
		if (e->sync && !e->sync->clientFilter(e, i)) continue;
		e->display[n++] = i;
	}
	int *tmp = malloc((n + 1) * sizeof(int));
	merge_sort(e, e->display, tmp, n);
	free(tmp);
	e->displayCount = n;
	if (n != old) ev_add(ev, EV_COUNT, n, 0);
	int last = e->last < n - 1 ? e->last : n - 1;
	if (reportView && e->first <= last) ev_add(ev, EV_ITEMS, e->first, last);
}
static int display_index(Engine *e, int server)
{
	for (int i = 0; i < e->displayCount; i++) if (e->display[i] == server) return i;
	return -1;
}

/* ---- servers and their answers ---- */
static int find_server(Engine *e, uint32_t ip, uint16_t port)
{
	for (int i = 0; i < e->count; i++) if (e->servers[i].ip == ip && e->servers[i].port == port) return i;
	return -1;
}
static Server *server_at(Engine *e, int i) { return i >= 0 && i < e->count ? &e->servers[i] : NULL; }
static int add_server(Engine *e, uint32_t ip, uint16_t port, const char *gamename)
{
	int i = find_server(e, ip, port);
	if (i >= 0) return i;
	e->servers = grow(e->servers, &e->cap, e->count + 1, sizeof(Server));
	Server *s = &e->servers[e->count];
	memset(s, 0, sizeof *s);
	s->ip = ip; s->port = port; s->ping = NOT_PINGED;
	snprintf(s->gamename, sizeof s->gamename, "%s", gamename ? gamename : "");
	return e->count++;
}
static void path_under_root(Engine *e, const char *name, char *out, size_t size)
{
	if (name[0] == '/' || !e->diskRoot || !*e->diskRoot) snprintf(out, size, "%s", name);
	else snprintf(out, size, "%s/%s", e->diskRoot, name);
}
/* One fixture line: "ip:port<TAB>ping<TAB>key=value...". Returns 0 for a blank or comment line. */
static int parse_line(char *line, uint32_t *ip, uint16_t *port, int *ping, Values *values)
{
	line[strcspn(line, "\r\n")] = 0;
	if (!*line || *line == '#') return 0;
	char *save, *field = strtok_r(line, "\t", &save), *colon = strchr(field, ':');
	if (!colon) return 0;
	*colon = 0; *ip = inet_addr(field); *port = (uint16_t)atoi(colon + 1);
	field = strtok_r(NULL, "\t", &save);
	*ping = !field || !strcmp(field, "-") ? -1 : atoi(field);
	while (values && (field = strtok_r(NULL, "\t", &save))) {
		char *eq = strchr(field, '=');
		if (!eq) continue;
		*eq = 0; values_set(values, field, eq + 1, 0, 0);
	}
	return 1;
}
/* Reads a server's answer from its game's fixture file: 1 when it answers. */
static int read_answer(Engine *e, Server *s, int *ping, Values *values)
{
	char path[1024], name[128], line[4096];
	snprintf(name, sizeof name, "%s.servers", s->gamename);
	path_under_root(e, name, path, sizeof path);
	FILE *f = fopen(path, "r");
	if (!f) return 0;
	int found = 0;
	while (!found && fgets(line, sizeof line, f)) {
		uint32_t ip; uint16_t port;
		char copy[4096]; memcpy(copy, line, sizeof copy);
		if (parse_line(copy, &ip, &port, ping, NULL) && ip == s->ip && port == s->port) {
			found = 1; parse_line(line, &ip, &port, ping, values);
		}
	}
	fclose(f);
	return found && *ping >= 0;
}
/* Sets each rule obtained from "from" on the server, from the answer or the rule's default. */
static void apply_rules(Engine *e, int i, Values *answer, int from, Events *ev)
{
	Server *s = &e->servers[i];
	for (int r = 0; r < e->ruleCount; r++) {
		Rule *rule = &e->rules[r];
		if (!(rule->sources & from)) continue;
		Value *val = values_find(answer, rule->key);
		if (!val) values_set(&s->values, rule->key, NULL, rule->def, 1);
		else if (rule->storage == RULE_INT) values_set(&s->values, rule->key, NULL, value_int(val), 1);
		else values_set(&s->values, rule->key, val->str, 0, 0);
		if (rule->cb) {
			ev_add(ev, EV_TLD, i, 0);
			ev->items[ev->count - 1].cb = rule->cb;
			ev->items[ev->count - 1].userData = rule->userData;
			ev->items[ev->count - 1].key = strdup(rule->key);
		}
	}
	s->state |= HAS_TLD;
}
static int is_rule(Engine *e, const char *key)
{
	for (int r = 0; r < e->ruleCount; r++) if (!strcmp(e->rules[r].key, key)) return 1;
	return 0;
}
/* Queries server i (lock held). Returns 1 when it answered. */
static int query_server(Engine *e, int i, int ping, int tld, int full, int retries, Events *ev)
{
	Server *s = &e->servers[i];
	Values answer = {0};
	int ms = -1, ok = 0;
	for (int attempt = 0; attempt <= retries && !ok; attempt++) {
		values_free(&answer);
		ok = read_answer(e, s, &ms, &answer);
	}
	if (ok) {
		if (ping) { s->ping = (uint16_t)(ms < NOT_RESPONDING ? ms : NOT_RESPONDING - 1); s->state = (s->state | PINGED) & ~PING_FAILED; }
		if (tld || full) { apply_rules(e, i, &answer, FROM_QUERY, ev); s->state &= ~QUERY_FAILED; }
		if (full) {
			for (int v = 0; v < answer.count; v++)
				if (!is_rule(e, answer.items[v].key)) values_set(&s->values, answer.items[v].key, answer.items[v].str, 0, 0);
			Value *id = values_find(&answer, "gameid");
			s->gameId = id ? value_int(id) : 0;
			s->state |= HAS_FULL;
		}
		s->updated = time(NULL);
	} else {
		if (ping) { s->ping = NOT_RESPONDING; s->state = (s->state | PING_FAILED) & ~PINGED; }
		if (tld || full) s->state = (s->state | QUERY_FAILED) & ~HAS_FULL;
	}
	values_free(&answer);
	return ok;
}

/* ---- worker: batch updates and single-server updates ---- */
static void progress(Engine *e, int step, int percent)
{
	Events ev = {0};
	ev_add(&ev, EV_PROGRESS, step, percent);
	fire(e, &ev);
}
static void throttle(Engine *e)
{
	if (e->packetsPerSecond > 0) usleep(1000000 / e->packetsPerSecond);
}
/* The master server's filter: clauses "key op value" joined by "and", op one of = != < > <= >=. */
static int passes_filter(const char *filter, Values *values)
{
	if (!filter || !*filter) return 1;
	char *copy = strdup(filter), *clause = copy, *next;
	int pass = 1;
	for (; pass && clause; clause = next) {
		char *and = strcasestr(clause, " and ");
		next = and ? and + 5 : NULL;
		if (and) *and = 0;
		char key[128], op[3], text[256];
		if (sscanf(clause, " %127[^=!<> ] %2[=!<>] %255[^\n]", key, op, text) != 3) { pass = 0; break; }
		for (char *t = text + strlen(text); t > text && (t[-1] == ' ' || t[-1] == '\''); ) *--t = 0;
		char *want = text[0] == '\'' ? text + 1 : text;
		Value wanted = { key, want, 0, 0 };
		Value *have = values_find(values, key);
		int r = have ? compare_values(have, &wanted) : 0;
		pass = have && (!strcmp(op, "=") ? r == 0 : !strcmp(op, "!=") ? r != 0 : !strcmp(op, "<") ? r < 0
			: !strcmp(op, ">") ? r > 0 : !strcmp(op, "<=") ? r <= 0 : !strcmp(op, ">=") ? r >= 0 : 0);
	}
	free(copy);
	return pass;
}
static void run_source_update(Engine *e)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	for (int k = 0; k < e->sourceCount; k++) {
		Source *src = e->sources[k];
		if (src->dead || !src->gamename) continue;
		char path[1024], name[128], line[4096];
		snprintf(name, sizeof name, "%s.servers", src->gamename);
		path_under_root(e, name, path, sizeof path);
		FILE *f = fopen(path, "r");
		if (!f) continue;
		while (fgets(line, sizeof line, f)) {
			uint32_t ip; uint16_t port; int ping; Values values = {0};
			if (parse_line(line, &ip, &port, &ping, &values) && passes_filter(src->filter, &values)) {
				int i = add_server(e, ip, port, src->gamename);
				if (src->getTld) apply_rules(e, i, &values, FROM_MASTER, &ev);
			}
			values_free(&values);
		}
		fclose(f);
	}
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}
static void run_batch(Engine *e)
{
	static const int steps[] = { STEP_PING, STEP_TLD, STEP_TLD_PING, STEP_FULL };
	static const int states[] = { 2, 3, 4, 5 };
	pthread_mutex_lock(&e->lock);
	int wanted = e->batchSteps, retries = e->batchRetries;
	pthread_mutex_unlock(&e->lock);
	progress(e, 0, 0);
	if ((wanted & STEP_SOURCE) && !e->batchCancel) {
		progress(e, 1, 0);
		run_source_update(e);
		progress(e, 1, 100);
	}
	for (int k = 0; k < 4; k++) {
		if (!(wanted & steps[k]) || e->batchCancel) continue;
		progress(e, states[k], 0);
		int lastPercent = 0;
		for (int i = 0; !e->batchCancel; i++) {
			Events ev = {0};
			pthread_mutex_lock(&e->lock);
			int count = e->count;
			if (i >= count) { pthread_mutex_unlock(&e->lock); break; }
			query_server(e, i, steps[k] == STEP_PING || steps[k] == STEP_TLD_PING,
				steps[k] == STEP_TLD || steps[k] == STEP_TLD_PING, steps[k] == STEP_FULL, retries, &ev);
			if (steps[k] == STEP_FULL) ev_add(&ev, EV_FULL, i, 0);
			pthread_mutex_unlock(&e->lock);
			int percent = (i + 1) * 100 / count;
			if (percent != lastPercent) ev_add(&ev, EV_PROGRESS, states[k], lastPercent = percent);
			fire(e, &ev);
			throttle(e);
		}
		Events ev = {0};
		pthread_mutex_lock(&e->lock);
		rebuild_display(e, &ev, 1);
		pthread_mutex_unlock(&e->lock);
		fire(e, &ev);
	}
	progress(e, 6, 100);
}
static void run_job(Engine *e, Job *job)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	int i = find_server(e, job->ip, job->port), q = job->qtype;
	if (i >= 0) {
		int ok = query_server(e, i, q == Q_PING || q == Q_TLD_PING || q == Q_FULL_PING,
			q == Q_TLD || q == Q_TLD_PING, q == Q_FULL || q == Q_FULL_PING, 0, &ev);
		if (!ok && job->retries > 0) {
			/* Redial: the server did not answer, so it is asked again after the interval. */
			job->retries--; job->due = now_ms() + job->interval;
			e->jobs = grow(e->jobs, &e->jobCap, e->jobCount + 1, sizeof(Job));
			e->jobs[e->jobCount++] = *job;
		} else {
			e->servers[i].state &= ~QUERYING;
			if (q == Q_FULL || q == Q_FULL_PING) ev_add(&ev, EV_FULL, i, 0);
		}
		rebuild_display(e, &ev, 0);
		int d = display_index(e, i);
		if (d >= 0) ev_add(&ev, EV_ITEM, d, 0);
	}
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}
static void *worker_main(void *arg)
{
	Engine *e = arg;
	pthread_mutex_lock(&e->lock);
	while (!e->stop) {
		if (e->batchPending) {
			e->batchPending = 0;
			pthread_mutex_unlock(&e->lock);
			run_batch(e);
			pthread_mutex_lock(&e->lock);
			continue;
		}
		long long now = now_ms(), next = -1;
		int due = -1;
		for (int j = 0; j < e->jobCount; j++) {
			if (e->jobs[j].due <= now) { due = j; break; }
			if (next < 0 || e->jobs[j].due < next) next = e->jobs[j].due;
		}
		if (due >= 0) {
			Job job = e->jobs[due];
			e->jobs[due] = e->jobs[--e->jobCount];
			pthread_mutex_unlock(&e->lock);
			run_job(e, &job);
			throttle(e);
			pthread_mutex_lock(&e->lock);
		} else if (next < 0) {
			pthread_cond_wait(&e->wake, &e->lock);
		} else {
			struct timespec t = { next / 1000, (next % 1000) * 1000000 };
			pthread_cond_timedwait(&e->wake, &e->lock, &t);
		}
	}
	pthread_mutex_unlock(&e->lock);
	return NULL;
}

/* ---- memory, objects ---- */
/* Blocks carry their size in front, and twice the room behind: a caller that writes past what it
 * asked for (8-byte pointers in a block sized for 4-byte ones) leaves the heap intact, and the
 * engine reads only what was asked for, so the slip shows as a wrong result, not a crash. */
typedef union { uint32_t size; long double align; } BlockHeader;
EXPORT void *ve_new(uint32_t size)
{
	BlockHeader *h = malloc(sizeof(BlockHeader) + 2 * (size_t)size + 1);
	h->size = size;
	return h + 1;
}
EXPORT void ve_delete(void *p) { if (p) free((BlockHeader *)p - 1); }
static uint32_t block_size(const void *p) { return ((const BlockHeader *)p - 1)->size; }

EXPORT Engine *CreateEngine(void)
{
	Engine *e = calloc(1, sizeof(Engine));
	pthread_mutexattr_t attr;
	pthread_mutexattr_init(&attr);
	pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&e->lock, &attr);
	pthread_cond_init(&e->wake, NULL);
	e->last = -1; e->selected = -1;
	pthread_create(&e->worker, NULL, worker_main, e);
	return e;
}

static void release_source(Source *s)
{
	pthread_mutex_lock(&sourcesLock);
	int last = --s->refs == 0;
	pthread_mutex_unlock(&sourcesLock);
	if (!last) return;
	free(s->gamename); free(s->fromGamename); free(s->fromKey); free(s->filter); free(s);
}

static void clear_servers(Engine *e)
{
	for (int i = 0; i < e->count; i++) values_free(&e->servers[i].values);
	e->count = 0;
}

EXPORT void *DeleteEngine(Engine *e, uint32_t flags)
{
	pthread_mutex_lock(&e->lock);
	e->stop = 1; e->batchCancel = 1;
	pthread_cond_signal(&e->wake);
	pthread_mutex_unlock(&e->lock);
	/* The engine makes no callback after it is deleted: its worker is joined first. */
	if (pthread_equal(pthread_self(), e->worker)) pthread_detach(e->worker);
	else pthread_join(e->worker, NULL);
	clear_servers(e); free(e->servers); free(e->display); free(e->jobs);
	for (int k = 0; k < e->sourceCount; k++) release_source(e->sources[k]);
	free(e->sources);
	for (int r = 0; r < e->ruleCount; r++) free(e->rules[r].key);
	free(e->rules);
	for (int x = 0; x < e->extCount; x++) { free(e->ext[x].key); free(e->ext[x].str); }
	free(e->ext);
	for (int k = 0; k < e->sortCount; k++) free(e->sortKeys[k]);
	free(e->sortKeys); free(e->sortAsc); free(e->diskRoot);
	pthread_mutex_destroy(&e->lock); pthread_cond_destroy(&e->wake);
	if (flags & 1) free(e);
	return e;
}

EXPORT Dispatch *CreateCallbacksDispatch(void *itemCount, void *visibleItems, void *visibleItem,
	void *visibleRange, void *selectedItem, void *batchProgress, void *fullData, void *clientFilter,
	void *clientSort)
{
	Dispatch *d = calloc(1, sizeof(Dispatch));
	d->itemCountUpdated = itemCount; d->visibleItemsUpdated = visibleItems;
	d->visibleItemUpdated = visibleItem; d->visibleRangeUpdated = visibleRange;
	d->selectedItemUpdated = selectedItem; d->batchUpdateProgress = batchProgress;
	d->fullDataUpdated = fullData; d->clientFilter = clientFilter; d->clientSort = clientSort;
	return d;
}

EXPORT void *DeleteCallbacksDispatch(Dispatch *d, uint32_t flags)
{
	if (flags & 1) free(d);
	return d;
}

EXPORT Source *CreateGM3ListSource(void)
{
	Source *s = calloc(1, sizeof(Source));
	s->refs = 1;
	return s;
}

EXPORT void DeleteListSource(Source *s) { if (s) release_source(s); }

EXPORT void GM3ListSourceInit(Source *s, const char *queryForGamename, int serverType,
	const char *queryFromGamename, const char *queryFromKey, int queryFromVersion,
	const char *serverFilter, unsigned char getTopLevelData)
{
	if (!s) return;
	free(s->gamename); free(s->fromGamename); free(s->fromKey); free(s->filter);
	s->gamename = copy_str(queryForGamename); s->serverType = serverType;
	s->fromGamename = copy_str(queryFromGamename); s->fromKey = copy_str(queryFromKey);
	s->fromVersion = queryFromVersion; s->filter = copy_str(serverFilter); s->getTld = getTopLevelData;
}

/* ---- engine calls ---- */
EXPORT void EngineSetCallbacks(Engine *e, void *sync, void *async)
{
	pthread_mutex_lock(&e->lock);
	e->sync = sync ? (Dispatch *)((char *)sync - 4) : NULL;
	e->async = async;
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineInitNewList(Engine *e, int expectedServers, int stringHashItems,
	int stringHashBuckets, int stringHashSize, int fullDataSize)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	clear_servers(e);
	/* The sizes are only capacity hints. */
	e->servers = grow(e->servers, &e->cap, expectedServers, sizeof(Server));
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT void EngineSetSortParameters(Engine *e, unsigned char useSortCallback, char **sortKeys,
	unsigned char *sortAsc, int numSortKeys)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	for (int k = 0; k < e->sortCount; k++) free(e->sortKeys[k]);
	if (numSortKeys > (int)(block_size(sortKeys) / sizeof(char *))) numSortKeys = block_size(sortKeys) / sizeof(char *);
	e->sortKeys = realloc(e->sortKeys, (numSortKeys + 1) * sizeof(char *));
	e->sortAsc = realloc(e->sortAsc, numSortKeys + 1);
	for (int k = 0; k < numSortKeys; k++) {
		e->sortKeys[k] = strdup(sortKeys[k]);
		e->sortAsc[k] = sortAsc[k];
	}
	e->sortCount = numSortKeys; e->useSortCallback = useSortCallback;
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT void EngineSetUseSortCallback(Engine *e, unsigned char state)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	e->useSortCallback = state;
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT void EngineAddTopLevelRule(Engine *e, const char *key, int storage, int sources,
	int defaultValue, TldCallback callback, void *userData)
{
	pthread_mutex_lock(&e->lock);
	e->rules = realloc(e->rules, (e->ruleCount + 1) * sizeof(Rule));
	Rule *r = &e->rules[e->ruleCount++];
	r->key = strdup(key); r->storage = storage; r->sources = sources; r->def = defaultValue;
	r->cb = callback; r->userData = userData;
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineAddListSource(Engine *e, Source *s)
{
	pthread_mutex_lock(&sourcesLock);
	s->refs++;
	pthread_mutex_unlock(&sourcesLock);
	pthread_mutex_lock(&e->lock);
	e->sources = realloc(e->sources, (e->sourceCount + 1) * sizeof(Source *));
	e->sources[e->sourceCount++] = s;
	pthread_mutex_unlock(&e->lock);
}

/* Deleted sources are emptied at once; the memory goes when their managed owner lets go too. */
EXPORT void EngineRemoveListSources(Engine *e, unsigned char deleteSources)
{
	pthread_mutex_lock(&e->lock);
	for (int k = 0; k < e->sourceCount; k++) {
		if (deleteSources) e->sources[k]->dead = 1;
		release_source(e->sources[k]);
	}
	e->sourceCount = 0;
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineClearStorage(Engine *e)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	clear_servers(e);
	for (int r = 0; r < e->ruleCount; r++) free(e->rules[r].key);
	e->ruleCount = 0; e->jobCount = 0;
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT void EngineSetViewParams(Engine *e, int firstItemVisible, int lastItemVisible)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	int delta = firstItemVisible - e->first;
	e->first = firstItemVisible; e->last = lastItemVisible;
	ev_add(&ev, EV_RANGE, firstItemVisible, delta);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT void EngineSetSelectedServer(Engine *e, int selectedItemIndex)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	e->selected = selectedItemIndex;
	ev_add(&ev, EV_SELECTED, selectedItemIndex, 0);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT int EngineGetDisplayCount(Engine *e)
{
	pthread_mutex_lock(&e->lock);
	int n = e->displayCount;
	pthread_mutex_unlock(&e->lock);
	return n;
}

EXPORT int EngineGetServerIndexForDisplay(Engine *e, int displayIndex)
{
	pthread_mutex_lock(&e->lock);
	int i = displayIndex >= 0 && displayIndex < e->displayCount ? e->display[displayIndex] : -1;
	pthread_mutex_unlock(&e->lock);
	return i;
}

EXPORT int EngineGetDisplayIndexForServer(Engine *e, int serverIndex)
{
	pthread_mutex_lock(&e->lock);
	int d = display_index(e, serverIndex);
	pthread_mutex_unlock(&e->lock);
	return d;
}

EXPORT void EngineSetGlobalUpdateRate(Engine *e, int packetsPerSecond, int maxOutstanding)
{
	pthread_mutex_lock(&e->lock);
	e->packetsPerSecond = packetsPerSecond; e->maxOutstanding = maxOutstanding;
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineSetHardPingFilter(Engine *e, int maxPing)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	e->maxPing = maxPing;
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT void EngineResortDisplay(Engine *e)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT void EngineStartBatchUpdate(Engine *e, int updateSteps, int retries)
{
	pthread_mutex_lock(&e->lock);
	e->batchSteps = updateSteps; e->batchRetries = retries; e->batchPending = 1; e->batchCancel = 0;
	pthread_cond_signal(&e->wake);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineCancelBatchUpdate(Engine *e)
{
	pthread_mutex_lock(&e->lock);
	e->batchPending = 0; e->batchCancel = 1;
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineStartIndividualUpdate(Engine *e, int serverIndex, int queryType, int retries,
	int redialInterval)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	if (s) {
		int j = 0;
		while (j < e->jobCount && (e->jobs[j].ip != s->ip || e->jobs[j].port != s->port)) j++;
		if (j == e->jobCount) e->jobs = grow(e->jobs, &e->jobCap, ++e->jobCount, sizeof(Job));
		Job job = { s->ip, s->port, queryType, retries, redialInterval, now_ms() };
		e->jobs[j] = job;
		s->state |= QUERYING;
		pthread_cond_signal(&e->wake);
	}
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineCancelRedial(Engine *e, int serverIndex)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	for (int j = 0; s && j < e->jobCount; j++)
		if (e->jobs[j].ip == s->ip && e->jobs[j].port == s->port) {
			e->jobs[j--] = e->jobs[--e->jobCount];
			s->state &= ~QUERYING;
		}
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineCancelAllRedials(Engine *e)
{
	pthread_mutex_lock(&e->lock);
	for (int j = 0; j < e->jobCount; j++) {
		int i = find_server(e, e->jobs[j].ip, e->jobs[j].port);
		if (i >= 0) e->servers[i].state &= ~QUERYING;
	}
	e->jobCount = 0;
	pthread_mutex_unlock(&e->lock);
}

/* Server indexes after a removed server shift down. */
EXPORT void EngineRemoveDeadServers(Engine *e)
{
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	int n = 0;
	for (int i = 0; i < e->count; i++) {
		if (e->servers[i].state & (PING_FAILED | QUERY_FAILED)) values_free(&e->servers[i].values);
		else e->servers[n++] = e->servers[i];
	}
	e->count = n;
	rebuild_display(e, &ev, 1);
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
}

EXPORT unsigned char EngineHasFullData(Engine *e, int serverIndex)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	unsigned char r = s && (s->state & HAS_FULL);
	pthread_mutex_unlock(&e->lock);
	return r;
}

EXPORT uint16_t EngineGetPing(Engine *e, int serverIndex)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	uint16_t r = s ? s->ping : NOT_PINGED;
	pthread_mutex_unlock(&e->lock);
	return r;
}

EXPORT uint8_t EngineGetState(Engine *e, int serverIndex)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	uint8_t r = s ? s->state : 0;
	pthread_mutex_unlock(&e->lock);
	return r;
}

EXPORT int EngineGetGameID(Engine *e, int serverIndex)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	int r = s ? s->gameId : 0;
	pthread_mutex_unlock(&e->lock);
	return r;
}

EXPORT void EngineGetGamename(Engine *e, int serverIndex, char *buffer, int maxLength)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	if (maxLength > 0) snprintf(buffer, maxLength, "%s", s ? s->gamename : "");
	pthread_mutex_unlock(&e->lock);
}

EXPORT int EngineGetUpdateAge(Engine *e, int serverIndex)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	int r = s && s->updated ? (int)(time(NULL) - s->updated) : -1;
	pthread_mutex_unlock(&e->lock);
	return r;
}

EXPORT int EngineGetIntValue(Engine *e, int serverIndex, const char *key)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	Value *v = s ? values_find(&s->values, key) : NULL;
	int r = v ? value_int(v) : 0;
	pthread_mutex_unlock(&e->lock);
	return r;
}

EXPORT void EngineSetIntValue(Engine *e, int serverIndex, const char *key, int value)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	if (s) values_set(&s->values, key, NULL, value, 1);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineSetStringValue(Engine *e, int serverIndex, const char *key, const char *value)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	if (s) values_set(&s->values, key, value, 0, 0);
	pthread_mutex_unlock(&e->lock);
}

/* ---- extended values, kept per ip:port whatever happens to the list ---- */
static Extended *ext_find(Engine *e, uint32_t ip, uint16_t port, const char *key)
{
	for (int x = 0; x < e->extCount; x++)
		if (e->ext[x].ip == ip && e->ext[x].port == port && !strcmp(e->ext[x].key, key)) return &e->ext[x];
	return NULL;
}
static void ext_set(Engine *e, uint32_t ip, uint16_t port, const char *key, const char *str, int num, int isInt)
{
	Extended *x = ext_find(e, ip, port, key);
	if (!x) {
		e->ext = grow(e->ext, &e->extCap, e->extCount + 1, sizeof(Extended));
		x = &e->ext[e->extCount++];
		x->ip = ip; x->port = port; x->key = strdup(key); x->str = NULL;
	}
	free(x->str);
	x->isInt = isInt; x->num = num; x->str = isInt ? NULL : strdup(str ? str : "");
}
static void ext_remove(Engine *e, uint32_t ip, uint16_t port, const char *key)
{
	Extended *x = ext_find(e, ip, port, key);
	if (!x) return;
	free(x->key); free(x->str);
	*x = e->ext[--e->extCount];
}

EXPORT int EngineGetExtendedIntValue(Engine *e, int serverIndex, const char *key, int defaultValue)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	Extended *x = s ? ext_find(e, s->ip, s->port, key) : NULL;
	int r = !x ? defaultValue : x->isInt ? x->num : atoi(x->str);
	pthread_mutex_unlock(&e->lock);
	return r;
}

EXPORT void EngineSetExtendedIntValueByAddress(Engine *e, uint32_t ip, uint16_t port, const char *key, int value)
{
	pthread_mutex_lock(&e->lock);
	ext_set(e, ip, port, key, NULL, value, 1);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineSetExtendedIntValue(Engine *e, int serverIndex, const char *key, int value)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	if (s) ext_set(e, s->ip, s->port, key, NULL, value, 1);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineSetExtendedStringValueByAddress(Engine *e, uint32_t ip, uint16_t port, const char *key, const char *value)
{
	pthread_mutex_lock(&e->lock);
	ext_set(e, ip, port, key, value, 0, 0);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineSetExtendedStringValue(Engine *e, int serverIndex, const char *key, const char *value)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	if (s) ext_set(e, s->ip, s->port, key, value, 0, 0);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineRemoveExtendedValueByAddress(Engine *e, uint32_t ip, uint16_t port, const char *key)
{
	pthread_mutex_lock(&e->lock);
	ext_remove(e, ip, port, key);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineRemoveExtendedValue(Engine *e, int serverIndex, const char *key)
{
	pthread_mutex_lock(&e->lock);
	Server *s = server_at(e, serverIndex);
	if (s) ext_remove(e, s->ip, s->port, key);
	pthread_mutex_unlock(&e->lock);
}

EXPORT void EngineSetDiskRoot(Engine *e, const char *diskRoot)
{
	pthread_mutex_lock(&e->lock);
	free(e->diskRoot);
	e->diskRoot = copy_str(diskRoot);
	pthread_mutex_unlock(&e->lock);
}

/* Lines: ip <TAB> port <TAB> key <TAB> i|s <TAB> value. */
EXPORT unsigned char EngineSaveExtendedData(Engine *e, const char *filename)
{
	char path[1024];
	pthread_mutex_lock(&e->lock);
	path_under_root(e, filename, path, sizeof path);
	FILE *f = fopen(path, "w");
	for (int x = 0; f && x < e->extCount; x++) {
		Extended *v = &e->ext[x];
		if (v->isInt) fprintf(f, "%u\t%u\t%s\ti\t%d\n", v->ip, v->port, v->key, v->num);
		else fprintf(f, "%u\t%u\t%s\ts\t%s\n", v->ip, v->port, v->key, v->str);
	}
	pthread_mutex_unlock(&e->lock);
	return f && fclose(f) == 0;
}

EXPORT unsigned char EngineLoadExtendedData(Engine *e, const char *filename)
{
	char path[1024], line[4096];
	pthread_mutex_lock(&e->lock);
	path_under_root(e, filename, path, sizeof path);
	FILE *f = fopen(path, "r");
	if (f) {
		while (e->extCount) { free(e->ext[e->extCount - 1].key); free(e->ext[--e->extCount].str); }
		while (fgets(line, sizeof line, f)) {
			line[strcspn(line, "\r\n")] = 0;
			char *save, *ip = strtok_r(line, "\t", &save), *port = strtok_r(NULL, "\t", &save);
			char *key = strtok_r(NULL, "\t", &save), *type = strtok_r(NULL, "\t", &save);
			char *value = strtok_r(NULL, "", &save);
			if (!type) continue;
			ext_set(e, (uint32_t)strtoul(ip, NULL, 10), (uint16_t)atoi(port), key, value ? value : "",
				value ? atoi(value) : 0, *type == 'i');
		}
		fclose(f);
	}
	pthread_mutex_unlock(&e->lock);
	return f != NULL;
}

/* ---- the list on disk: <disk root>/serverlist.cache ---- */
EXPORT unsigned char EngineSaveToDisk(Engine *e)
{
	char path[1024];
	pthread_mutex_lock(&e->lock);
	path_under_root(e, "serverlist.cache", path, sizeof path);
	FILE *f = fopen(path, "w");
	for (int i = 0; f && i < e->count; i++) {
		Server *s = &e->servers[i];
		fprintf(f, "S\t%u\t%u\t%u\t%u\t%d\t%lld\t%s\n", s->ip, s->port, s->ping, s->state & ~QUERYING,
			s->gameId, (long long)s->updated, s->gamename);
		for (int v = 0; v < s->values.count; v++) {
			Value *val = &s->values.items[v];
			if (val->isInt) fprintf(f, "V\t%s\ti\t%d\n", val->key, val->num);
			else fprintf(f, "V\t%s\ts\t%s\n", val->key, val->str);
		}
	}
	pthread_mutex_unlock(&e->lock);
	return f && fclose(f) == 0;
}

EXPORT unsigned char EngineLoadFromDisk(Engine *e)
{
	char path[1024], line[4096];
	Events ev = {0};
	pthread_mutex_lock(&e->lock);
	path_under_root(e, "serverlist.cache", path, sizeof path);
	FILE *f = fopen(path, "r");
	if (f) {
		clear_servers(e);
		Server *s = NULL;
		while (fgets(line, sizeof line, f)) {
			line[strcspn(line, "\r\n")] = 0;
			char *save, *kind = strtok_r(line, "\t", &save);
			if (kind && *kind == 'S') {
				uint32_t ip = strtoul(strtok_r(NULL, "\t", &save), NULL, 10);
				uint16_t port = atoi(strtok_r(NULL, "\t", &save));
				uint16_t ping = atoi(strtok_r(NULL, "\t", &save));
				uint8_t state = atoi(strtok_r(NULL, "\t", &save));
				int gameId = atoi(strtok_r(NULL, "\t", &save));
				long long updated = atoll(strtok_r(NULL, "\t", &save));
				char *gamename = strtok_r(NULL, "", &save);
				s = &e->servers[add_server(e, ip, port, gamename)];
				s->ping = ping; s->state = state; s->gameId = gameId; s->updated = (time_t)updated;
			} else if (kind && *kind == 'V' && s) {
				char *key = strtok_r(NULL, "\t", &save), *type = strtok_r(NULL, "\t", &save);
				char *value = strtok_r(NULL, "", &save);
				if (!type) continue;
				values_set(&s->values, key, value ? value : "", value ? atoi(value) : 0, *type == 'i');
			}
		}
		fclose(f);
		rebuild_display(e, &ev, 1);
	}
	pthread_mutex_unlock(&e->lock);
	fire(e, &ev);
	return f != NULL;
}
