/*
 * Stands in for the Windows print spooler API (winspool.drv) over CUPS.
 *
 * Mono loads it as libwinspool.drv.so (or through the libwinspool.Drv.so link) from the
 * folder of the assembly that declares the DllImport. Only the calls the Bridge makes are
 * here, under their Windows names; on Linux Mono binds the ANSI ("A") forms, and their
 * strings are UTF-8. A failing call sets errno to the Win32 error code, which Mono hands to
 * Marshal.GetLastWin32Error(); a call that succeeds leaves errno as it found it, as Windows
 * leaves the last error.
 *
 * Printers are the queues of the CUPS server named by CUPS_SERVER. Each document is one raw
 * CUPS job. With WINSPOOL_WAIT_MS=n, EndDocPrinter waits up to n ms for the job to finish.
 */
#include <cups/cups.h>
#include <cups/ppd.h>
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef int BOOL;

enum {
  ERROR_INVALID_HANDLE = 6, ERROR_NOT_READY = 21, ERROR_GEN_FAILURE = 31,
  ERROR_CALL_NOT_IMPLEMENTED = 120, ERROR_INSUFFICIENT_BUFFER = 122, ERROR_INVALID_LEVEL = 124,
  ERROR_INVALID_PRINTER_NAME = 1801, ERROR_INVALID_DATATYPE = 1804,
  ERROR_INVALID_PRINTER_STATE = 1906, ERROR_SPL_NO_STARTDOC = 3002
};
enum { DC_PAPERS = 2, DC_PAPERSIZE = 3, DC_PAPERNAMES = 16 };

typedef struct { const char *pDocName, *pOutputFile, *pDatatype; } DOC_INFO_1A;

typedef struct {
  char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
  void *pDevMode;
  char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
  void *pSecurityDescriptor;
  uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2A;

typedef struct { int32_t x, y; } POINT;

#define MAGIC 0x57535044
typedef struct {
  int magic;
  char *name;   /* CUPS queue */
  http_t *http; /* own connection while a document is open */
  int job;      /* CUPS job of the open document, 0 if none */
  int sending;  /* the job's document data has been started */
} printer_t;

static BOOL fail(int code) { errno = code; return 0; }

static printer_t *handle(void *h) {
  printer_t *p = h;
  return p && p->magic == MAGIC ? p : NULL;
}

static const char *opt(cups_dest_t *d, const char *name) {
  const char *v = cupsGetOption(name, d->num_options, d->options);
  return v ? v : "";
}

BOOL OpenPrinterA(const char *name, void **ph, void *defaults) {
  int e = errno;
  cups_dest_t *d = name && ph ? cupsGetNamedDest(CUPS_HTTP_DEFAULT, name, NULL) : NULL;
  (void)defaults;
  if (!d) return fail(ERROR_INVALID_PRINTER_NAME);
  printer_t *p = calloc(1, sizeof *p);
  p->magic = MAGIC;
  p->name = strdup(d->name);
  cupsFreeDests(1, d);
  *ph = p;
  errno = e;
  return 1;
}

BOOL ClosePrinter(void *h) {
  int e = errno;
  printer_t *p = handle(h);
  if (!p) return fail(ERROR_INVALID_HANDLE);
  if (p->job) { /* a document that was never ended is dropped */
    httpClose(p->http);
    cupsCancelJob2(CUPS_HTTP_DEFAULT, p->name, p->job, 0);
  }
  p->magic = 0;
  free(p->name);
  free(p);
  errno = e;
  return 1;
}

uint32_t StartDocPrinterA(void *h, uint32_t level, const DOC_INFO_1A *di) {
  int e = errno;
  printer_t *p = handle(h);
  if (!p) return fail(ERROR_INVALID_HANDLE);
  if (level != 1 || !di) return fail(ERROR_INVALID_LEVEL);
  if (p->job) return fail(ERROR_INVALID_PRINTER_STATE);
  if (di->pDatatype && strcasecmp(di->pDatatype, "RAW")) return fail(ERROR_INVALID_DATATYPE);
  /* a stopped (disabled) queue takes no document, as a device that is not ready */
  cups_dest_t *d = cupsGetNamedDest(CUPS_HTTP_DEFAULT, p->name, NULL);
  int stopped = d && !strcmp(opt(d, "printer-state"), "5");
  if (d) cupsFreeDests(1, d);
  if (stopped) return fail(ERROR_NOT_READY);
  p->http = httpConnect2(cupsServer(), ippPort(), NULL, AF_UNSPEC, cupsEncryption(), 1, 30000, NULL);
  if (!p->http) return fail(ERROR_NOT_READY);
  p->job = cupsCreateJob(p->http, p->name, di->pDocName ? di->pDocName : "Document", 0, NULL);
  p->sending = 0;
  if (!p->job) {
    httpClose(p->http);
    return fail(cupsLastError() == IPP_STATUS_ERROR_NOT_ACCEPTING_JOBS ? ERROR_NOT_READY : ERROR_GEN_FAILURE);
  }
  errno = e;
  return (uint32_t)p->job;
}

static BOOL in_document(void *h) {
  int e = errno;
  printer_t *p = handle(h);
  if (!p) return fail(ERROR_INVALID_HANDLE);
  if (!p->job) return fail(ERROR_SPL_NO_STARTDOC);
  errno = e;
  return 1;
}

BOOL StartPagePrinter(void *h) { return in_document(h); }
BOOL EndPagePrinter(void *h) { return in_document(h); }

static int send_start(printer_t *p) {
  if (!p->sending)
    p->sending = cupsStartDocument(p->http, p->name, p->job, NULL, CUPS_FORMAT_RAW, 1) == HTTP_STATUS_CONTINUE;
  return p->sending;
}

BOOL WritePrinter(void *h, const void *buf, uint32_t count, uint32_t *written) {
  int e = errno;
  printer_t *p = handle(h);
  if (written) *written = 0;
  if (!in_document(h)) return 0;
  if (!send_start(p) || (count && cupsWriteRequestData(p->http, buf, count) != HTTP_STATUS_CONTINUE))
    return fail(ERROR_GEN_FAILURE);
  if (written) *written = count;
  errno = e;
  return 1;
}

static void wait_for_job(const char *name, int job) {
  const char *wait = getenv("WINSPOOL_WAIT_MS");
  for (int ms = wait ? atoi(wait) : 0, active = 1; ms > 0 && active; ms -= 20) {
    cups_job_t *jobs;
    int n = cupsGetJobs2(CUPS_HTTP_DEFAULT, &jobs, name, 0, CUPS_WHICHJOBS_ACTIVE);
    active = 0;
    for (int i = 0; i < n; i++) active |= jobs[i].id == job;
    cupsFreeJobs(n, jobs);
    if (active) usleep(20000);
  }
}

BOOL EndDocPrinter(void *h) {
  int e = errno;
  printer_t *p = handle(h);
  if (!in_document(h)) return 0;
  int ok = send_start(p) && cupsFinishDocument(p->http, p->name) < IPP_STATUS_REDIRECTION_OTHER_SITE;
  httpClose(p->http);
  if (ok) wait_for_job(p->name, p->job);
  else cupsCancelJob2(CUPS_HTTP_DEFAULT, p->name, p->job, 0);
  p->job = 0;
  if (!ok) return fail(ERROR_GEN_FAILURE);
  errno = e;
  return 1;
}

/* Status word from the CUPS state and state reasons (suffixes -error, -warning, -report dropped) */
static uint32_t printer_status(cups_dest_t *d) {
  static const struct { const char *reason; uint32_t bit; } map[] = {
    {"media-jam", 0x8}, {"media-empty", 0x10}, {"media-needed", 0x10}, {"media-low", 0x40},
    {"input-tray-missing", 0x40}, {"output-area-full", 0x800}, {"toner-low", 0x20000},
    {"marker-supply-low", 0x20000}, {"toner-empty", 0x40000}, {"marker-supply-empty", 0x40000},
    {"door-open", 0x400000}, {"cover-open", 0x400000}, {"offline", 0x80}, {"shutdown", 0x80},
    {"connecting-to-device", 0x80}, {"paused", 0}, {"none", 0}};
  static const char *suffixes[] = {"-error", "-warning", "-report"};
  int state = atoi(opt(d, "printer-state"));
  uint32_t status = state == IPP_PSTATE_STOPPED ? 0x80 : state == IPP_PSTATE_PROCESSING ? 0x400 : 0;
  if (!strcmp(opt(d, "printer-is-accepting-jobs"), "false")) status |= 0x1000;
  char reasons[2048], *save = NULL;
  strncpy(reasons, opt(d, "printer-state-reasons"), sizeof reasons - 1);
  reasons[sizeof reasons - 1] = 0;
  for (char *r = strtok_r(reasons, ",", &save); r; r = strtok_r(NULL, ",", &save)) {
    size_t n = strlen(r);
    for (size_t i = 0; i < sizeof suffixes / sizeof *suffixes; i++) {
      size_t k = strlen(suffixes[i]);
      if (n > k && !strcmp(r + n - k, suffixes[i])) r[n - k] = 0;
    }
    uint32_t bit = 0x2; /* any other reason reads as an error */
    for (size_t i = 0; i < sizeof map / sizeof *map; i++)
      if (!strcmp(r, map[i].reason)) bit = map[i].bit;
    status |= bit;
  }
  return status;
}

BOOL GetPrinterA(void *h, uint32_t level, uint8_t *buf, uint32_t size, uint32_t *needed) {
  int e = errno;
  printer_t *p = handle(h);
  if (!p) return fail(ERROR_INVALID_HANDLE);
  if (level != 2) return fail(ERROR_INVALID_LEVEL);
  cups_dest_t *d = cupsGetNamedDest(CUPS_HTTP_DEFAULT, p->name, NULL);
  if (!d) return fail(ERROR_INVALID_PRINTER_NAME);
  const char *model = opt(d, "printer-make-and-model");
  const char *text[] = {d->name, opt(d, "device-uri"), *model ? model : "Local Raw Printer",
                        opt(d, "printer-info"), opt(d, "printer-location"), "winprint", "RAW"};
  enum { NAME, PORT, DRIVER, COMMENT, LOCATION, PROCESSOR, DATATYPE, COUNT };
  size_t total = sizeof(PRINTER_INFO_2A);
  for (int i = 0; i < COUNT; i++) total += strlen(text[i]) + 1;
  if (needed) *needed = (uint32_t)total;
  if (!buf || size < total) {
    cupsFreeDests(1, d);
    return fail(ERROR_INSUFFICIENT_BUFFER);
  }
  PRINTER_INFO_2A *info = (PRINTER_INFO_2A *)buf;
  char *s[COUNT], *at = (char *)(info + 1);
  for (int i = 0; i < COUNT; i++) s[i] = at, at = stpcpy(at, text[i]) + 1;
  memset(info, 0, sizeof *info);
  info->pPrinterName = info->pShareName = s[NAME];
  info->pPortName = s[PORT];
  info->pDriverName = s[DRIVER];
  info->pComment = s[COMMENT];
  info->pLocation = s[LOCATION];
  info->pPrintProcessor = s[PROCESSOR];
  info->pDatatype = s[DATATYPE];
  info->Attributes = 0x40 | (strcmp(opt(d, "printer-is-shared"), "true") ? 0 : 0x8); /* LOCAL, SHARED */
  info->Status = printer_status(d);
  cupsFreeDests(1, d);
  errno = e;
  return 1;
}

/* Windows paper kind (DMPAPER_*) of a standard PPD size name; other sizes count from 256 */
static uint16_t paper_kind(const char *name, int index) {
  static const struct { const char *name; uint16_t kind; } map[] = {
    {"Letter", 1}, {"Tabloid", 3}, {"Legal", 5}, {"Executive", 7}, {"A3", 8}, {"A4", 9},
    {"A5", 11}, {"A6", 70}};
  for (size_t i = 0; i < sizeof map / sizeof *map; i++)
    if (!strcmp(name, map[i].name)) return map[i].kind;
  return (uint16_t)(256 + index);
}

/* Paper kinds, names (64-byte slots) and sizes (tenths of a millimetre) from the queue's PPD,
 * in the PPD's order and with its names, as Mono's PrinterSettings reads them too. The PPD API
 * is deprecated in libcups but still the only source of the driver's own paper names. */
#pragma GCC diagnostic ignored "-Wdeprecated-declarations"
int DeviceCapabilitiesA(const char *device, const char *port, uint16_t capability, void *out, const void *devmode) {
  int e = errno;
  (void)port, (void)devmode;
  if (capability != DC_PAPERS && capability != DC_PAPERSIZE && capability != DC_PAPERNAMES)
    return errno = ERROR_CALL_NOT_IMPLEMENTED, -1;
  const char *file = device ? cupsGetPPD(device) : NULL;
  ppd_file_t *ppd = file ? ppdOpenFile(file) : NULL;
  if (file) unlink(file);
  if (!ppd) return errno = ERROR_CALL_NOT_IMPLEMENTED, -1;
  ppd_option_t *page_size = ppdFindOption(ppd, "PageSize");
  int n = ppd->num_sizes;
  for (int i = 0; out && i < n; i++) {
    ppd_size_t *size = ppd->sizes + i;
    if (capability == DC_PAPERS) {
      ((uint16_t *)out)[i] = paper_kind(size->name, i);
    } else if (capability == DC_PAPERSIZE) {
      ((POINT *)out)[i] = (POINT){(int32_t)(size->width * 254 / 72 + 0.5), (int32_t)(size->length * 254 / 72 + 0.5)};
    } else {
      ppd_choice_t *choice = ppdFindChoice(page_size, size->name);
      char *slot = (char *)out + 64 * i;
      strncpy(slot, choice && *choice->text ? choice->text : size->name, 63);
      slot[63] = 0;
    }
  }
  ppdClose(ppd);
  errno = e;
  return n;
}
