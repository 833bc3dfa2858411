/*
 * Stand-in for Windows Media Foundation's H.264 encoder MFT (mfplat.dll), backed by libx264.
 * Not the real thing: it exports only MFStartup, MFShutdown, MFTEnumEx, MFCreateSample,
 * MFCreateMemoryBuffer and MFCreateMediaType, and hands out COM objects with C vtables in the
 * member order of MinGW-w64's mfobjects.h / mftransform.h / icodecapi.h (Mono calls [ComImport]
 * interfaces through these vtables). One synchronous encoder is enumerated; it takes NV12 and
 * emits Annex B baseline H.264 with zero latency (one output per input), CBR at the configured
 * bitrate, IDR on CODECAPI_AVEncVideoForceKeyFrame, SPS/PPS in band on every IDR, the
 * MFSampleExtension_CleanPoint attribute on IDR samples and MF_MT_MPEG_SEQUENCE_HEADER on the
 * current output type. Unused members return E_NOTIMPL.
 */
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <x264.h>

typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_FAIL ((HRESULT)0x80004005)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define MF_E_BUFFERTOOSMALL ((HRESULT)0xC00D36B1)
#define MF_E_INVALIDSTREAMNUMBER ((HRESULT)0xC00D36B3)
#define MF_E_INVALIDMEDIATYPE ((HRESULT)0xC00D36B4)
#define MF_E_NOTACCEPTING ((HRESULT)0xC00D36B5)
#define MF_E_NO_MORE_TYPES ((HRESULT)0xC00D36B9)
#define MF_E_ATTRIBUTENOTFOUND ((HRESULT)0xC00D36E6)
#define MF_E_INVALIDTYPE ((HRESULT)0xC00D36BD)
#define MF_E_TRANSFORM_TYPE_NOT_SET ((HRESULT)0xC00D6D60)
#define MF_E_TRANSFORM_NEED_MORE_INPUT ((HRESULT)0xC00D6D72)

#define G(n, a, b, c, d0, d1_, d2, d3, d4, d5, d6, d7) static const GUID n = { a, b, c, { d0, d1_, d2, d3, d4, d5, d6, d7 } }
G(IID_IUnknown, 0x00000000, 0x0000, 0x0000, 0xC0, 0, 0, 0, 0, 0, 0, 0x46);
G(IID_IMFAttributes, 0x2cd2d921, 0xc447, 0x44a7, 0xa1, 0x3c, 0x4a, 0xda, 0xbf, 0xc2, 0x47, 0xe3);
G(IID_IMFMediaType, 0x44ae0fa8, 0xea31, 0x4109, 0x8d, 0x2e, 0x4c, 0xae, 0x49, 0x97, 0xc5, 0x55);
G(IID_IMFSample, 0xc40a00f2, 0xb93a, 0x4d80, 0xae, 0x8c, 0x5a, 0x1c, 0x63, 0x4f, 0x58, 0xe4);
G(IID_IMFMediaBuffer, 0x045fa593, 0x8799, 0x42b8, 0xbc, 0x8d, 0x89, 0x68, 0xc6, 0x45, 0x35, 0x07);
G(IID_IMFActivate, 0x7fee9e9a, 0x4a89, 0x47a6, 0x89, 0x9c, 0xb6, 0xa5, 0x3a, 0x70, 0xfb, 0x67);
G(IID_IMFTransform, 0xbf94c121, 0x5b05, 0x4e6f, 0x80, 0x00, 0xba, 0x59, 0x89, 0x61, 0x41, 0x4d);
G(IID_ICodecAPI, 0x901db4c7, 0x31ce, 0x41a2, 0x85, 0xdc, 0x8f, 0xa0, 0xbf, 0x41, 0xb8, 0xda);
G(MFT_CATEGORY_VIDEO_ENCODER, 0xf79eac7d, 0xe545, 0x4387, 0xbd, 0xee, 0xd6, 0x47, 0xd7, 0xbd, 0xe4, 0x2a);
G(MFT_FRIENDLY_NAME_Attribute, 0x314ffbae, 0x5b41, 0x4c95, 0x9c, 0x19, 0x4e, 0x7d, 0x58, 0x6f, 0xac, 0xe3);
G(MFMediaType_Video, 0x73646976, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
G(MFVideoFormat_NV12, 0x3231564e, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
G(MFVideoFormat_H264, 0x34363248, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
G(MFSampleExtension_CleanPoint, 0x9cdf01d8, 0xa0f0, 0x43ba, 0xb0, 0x77, 0xea, 0xa0, 0x6c, 0xbd, 0x72, 0x8a);
G(MF_MT_MAJOR_TYPE, 0x48eba18e, 0xf8c9, 0x4687, 0xbf, 0x11, 0x0a, 0x74, 0xc9, 0xf9, 0x6a, 0x8f);
G(MF_MT_SUBTYPE, 0xf7e34c9a, 0x42e8, 0x4714, 0xb7, 0x4b, 0xcb, 0x29, 0xd7, 0x2c, 0x35, 0xe5);
G(MF_MT_FRAME_SIZE, 0x1652c33d, 0xd6b2, 0x4012, 0xb8, 0x34, 0x72, 0x03, 0x08, 0x49, 0xa3, 0x7d);
G(MF_MT_FRAME_RATE, 0xc459a2e8, 0x3d2c, 0x4e44, 0xb1, 0x32, 0xfe, 0xe5, 0x15, 0x6c, 0x7b, 0xb0);
G(MF_MT_AVG_BITRATE, 0x20332624, 0xfb0d, 0x4d9e, 0xbd, 0x0d, 0xcb, 0xf6, 0x78, 0x6c, 0x10, 0x2e);
G(MF_MT_MPEG_SEQUENCE_HEADER, 0x3c036de7, 0x3ad0, 0x4c9e, 0x92, 0x16, 0xee, 0x6d, 0x6a, 0xc2, 0x1c, 0xb3);
G(CODECAPI_AVEncCommonMeanBitRate, 0xf7222374, 0x2144, 0x4815, 0xb5, 0x50, 0xa3, 0x7f, 0x8e, 0x12, 0xee, 0x52);
G(CODECAPI_AVEncVideoForceKeyFrame, 0x398c1b98, 0x8353, 0x475a, 0x9e, 0xf2, 0x8f, 0x26, 0x5d, 0x26, 0x03, 0x45);
G(CODECAPI_AVEncMPVGOPSize, 0x95f31b26, 0x95a4, 0x41aa, 0x93, 0x03, 0x24, 0x6a, 0x7f, 0xc6, 0xee, 0xf1);
G(CODECAPI_AVEncCommonRateControlMode, 0x1c0608e9, 0x370c, 0x4710, 0x8a, 0x58, 0xcb, 0x61, 0x81, 0xc4, 0x24, 0x23);
G(CODECAPI_AVLowLatencyMode, 0x9c27891a, 0xed7a, 0x40e1, 0x88, 0xe8, 0xb2, 0x27, 0x27, 0xa0, 0x24, 0xee);
#define EQ(a, b) (memcmp((a), (b), sizeof(GUID)) == 0)

typedef HRESULT (*fn)();
/* Every object starts with its vtable pointer, then a reference count. */
typedef struct { void **vtbl; int refs; } Obj;
static HRESULT notimpl(void) { return E_NOTIMPL; }
static HRESULT ok(void) { return S_OK; }
static uint32_t addref(Obj *o) { return __sync_add_and_fetch(&o->refs, 1); }

/* ---- attribute store (first 30 slots after IUnknown of samples, types, activations) ---- */
enum { MF_ATTRIBUTE_UINT32 = 19, MF_ATTRIBUTE_UINT64 = 21, MF_ATTRIBUTE_GUID = 72, MF_ATTRIBUTE_STRING = 31, MF_ATTRIBUTE_BLOB = 4113 };
typedef struct { GUID key; int type; uint64_t u; GUID g; void *p; uint32_t n; } Item;
typedef struct { Item *items; int count; } Store;
static Item *find(Store *s, const GUID *k) { for (int i = 0; i < s->count; i++) if (EQ(&s->items[i].key, k)) return &s->items[i]; return NULL; }
static Item *put(Store *s, const GUID *k, int type) {
    Item *it = find(s, k);
    if (!it) { s->items = realloc(s->items, sizeof(Item) * (s->count + 1)); it = &s->items[s->count++]; memset(it, 0, sizeof *it); it->key = *k; }
    free(it->p); it->p = NULL; it->type = type; return it;
}
static void store_clear(Store *s) { for (int i = 0; i < s->count; i++) free(s->items[i].p); free(s->items); s->items = NULL; s->count = 0; }
static void store_copy(Store *d, Store *s) {
    for (int i = 0; i < s->count; i++) { Item *it = put(d, &s->items[i].key, s->items[i].type); *it = s->items[i]; it->p = NULL;
        if (s->items[i].p) { it->p = malloc(s->items[i].n + 2); memcpy(it->p, s->items[i].p, s->items[i].n + 2); } }
}

/* Attribute-bearing objects: Obj header then the store. */
typedef struct { Obj o; Store st; } AObj;
#define ST(t) (&((AObj *)(t))->st)
static HRESULT a_GetUINT32(void *t, const GUID *k, uint32_t *v) { Item *i = find(ST(t), k); if (!i) return MF_E_ATTRIBUTENOTFOUND; if (i->type != MF_ATTRIBUTE_UINT32) return MF_E_INVALIDTYPE; *v = (uint32_t)i->u; return S_OK; }
static HRESULT a_GetUINT64(void *t, const GUID *k, uint64_t *v) { Item *i = find(ST(t), k); if (!i) return MF_E_ATTRIBUTENOTFOUND; if (i->type != MF_ATTRIBUTE_UINT64) return MF_E_INVALIDTYPE; *v = i->u; return S_OK; }
static HRESULT a_GetGUID(void *t, const GUID *k, GUID *v) { Item *i = find(ST(t), k); if (!i) return MF_E_ATTRIBUTENOTFOUND; if (i->type != MF_ATTRIBUTE_GUID) return MF_E_INVALIDTYPE; *v = i->g; return S_OK; }
static HRESULT a_GetStringLength(void *t, const GUID *k, uint32_t *n) { Item *i = find(ST(t), k); if (!i) return MF_E_ATTRIBUTENOTFOUND; if (i->type != MF_ATTRIBUTE_STRING) return MF_E_INVALIDTYPE; *n = i->n / 2; return S_OK; }
static HRESULT a_GetAllocatedString(void *t, const GUID *k, uint16_t **s, uint32_t *n) {
    Item *i = find(ST(t), k); if (!i) return MF_E_ATTRIBUTENOTFOUND; if (i->type != MF_ATTRIBUTE_STRING) return MF_E_INVALIDTYPE;
    *s = malloc(i->n + 2); memcpy(*s, i->p, i->n + 2); if (n) *n = i->n / 2; return S_OK; /* freed with CoTaskMemFree (free under Mono) */
}
static HRESULT a_GetBlobSize(void *t, const GUID *k, uint32_t *n) { Item *i = find(ST(t), k); if (!i) return MF_E_ATTRIBUTENOTFOUND; if (i->type != MF_ATTRIBUTE_BLOB) return MF_E_INVALIDTYPE; *n = i->n; return S_OK; }
static HRESULT a_GetBlob(void *t, const GUID *k, uint8_t *buf, uint32_t cb, uint32_t *n) {
    Item *i = find(ST(t), k); if (!i) return MF_E_ATTRIBUTENOTFOUND; if (i->type != MF_ATTRIBUTE_BLOB) return MF_E_INVALIDTYPE;
    if (cb < i->n) return MF_E_BUFFERTOOSMALL; memcpy(buf, i->p, i->n); if (n) *n = i->n; return S_OK;
}
static HRESULT a_DeleteItem(void *t, const GUID *k) { Store *s = ST(t); Item *i = find(s, k); if (i) { free(i->p); *i = s->items[--s->count]; } return S_OK; }
static HRESULT a_DeleteAllItems(void *t) { store_clear(ST(t)); return S_OK; }
static HRESULT a_SetUINT32(void *t, const GUID *k, uint32_t v) { put(ST(t), k, MF_ATTRIBUTE_UINT32)->u = v; return S_OK; }
static HRESULT a_SetUINT64(void *t, const GUID *k, uint64_t v) { put(ST(t), k, MF_ATTRIBUTE_UINT64)->u = v; return S_OK; }
static HRESULT a_SetGUID(void *t, const GUID *k, const GUID *v) { put(ST(t), k, MF_ATTRIBUTE_GUID)->g = *v; return S_OK; }
static HRESULT a_SetString(void *t, const GUID *k, const uint16_t *s) {
    uint32_t n = 0; while (s[n]) n++; Item *i = put(ST(t), k, MF_ATTRIBUTE_STRING); i->n = n * 2; i->p = malloc(n * 2 + 2); memcpy(i->p, s, n * 2 + 2); return S_OK;
}
static HRESULT a_SetBlob(void *t, const GUID *k, const uint8_t *b, uint32_t n) { Item *i = put(ST(t), k, MF_ATTRIBUTE_BLOB); i->n = n; i->p = calloc(1, n + 2); memcpy(i->p, b, n); return S_OK; }
static HRESULT a_GetCount(void *t, uint32_t *n) { *n = ST(t)->count; return S_OK; }

#define ATTR_SLOTS \
    (void *)notimpl, (void *)notimpl, (void *)notimpl, (void *)notimpl, (void *)a_GetUINT32, (void *)a_GetUINT64, \
    (void *)notimpl, (void *)a_GetGUID, (void *)a_GetStringLength, (void *)notimpl, (void *)a_GetAllocatedString, \
    (void *)a_GetBlobSize, (void *)a_GetBlob, (void *)notimpl, (void *)notimpl, (void *)notimpl, (void *)a_DeleteItem, \
    (void *)a_DeleteAllItems, (void *)a_SetUINT32, (void *)a_SetUINT64, (void *)notimpl, (void *)a_SetGUID, \
    (void *)a_SetString, (void *)a_SetBlob, (void *)notimpl, (void *)ok, (void *)ok, (void *)a_GetCount, \
    (void *)notimpl, (void *)notimpl

/* Generic QueryInterface for single-interface objects: IUnknown, IMFAttributes (if attributed) and own IID. */
static HRESULT qi(Obj *o, const GUID *iid, void **out, const GUID *own, int attrs) {
    if (!out) return E_POINTER;
    if (EQ(iid, &IID_IUnknown) || EQ(iid, own) || (attrs && EQ(iid, &IID_IMFAttributes))) { addref(o); *out = o; return S_OK; }
    *out = NULL; return E_NOINTERFACE;
}

/* ---- IMFMediaBuffer ---- */
typedef struct { Obj o; uint8_t *data; uint32_t max, cur; } Buffer;
static HRESULT b_QI(Buffer *b, const GUID *iid, void **out) { return qi(&b->o, iid, out, &IID_IMFMediaBuffer, 0); }
static uint32_t b_Release(Buffer *b) { int r = __sync_sub_and_fetch(&b->o.refs, 1); if (r == 0) { free(b->data); free(b); } return r; }
static HRESULT b_Lock(Buffer *b, uint8_t **p, uint32_t *max, uint32_t *cur) { *p = b->data; if (max) *max = b->max; if (cur) *cur = b->cur; return S_OK; }
static HRESULT b_GetCurrentLength(Buffer *b, uint32_t *n) { *n = b->cur; return S_OK; }
static HRESULT b_SetCurrentLength(Buffer *b, uint32_t n) { if (n > b->max) return E_INVALIDARG; b->cur = n; return S_OK; }
static HRESULT b_GetMaxLength(Buffer *b, uint32_t *n) { *n = b->max; return S_OK; }
static void *buffer_vtbl[] = { b_QI, addref, b_Release, b_Lock, ok, b_GetCurrentLength, b_SetCurrentLength, b_GetMaxLength };

HRESULT MFCreateMemoryBuffer(uint32_t max, void **out) {
    Buffer *b = calloc(1, sizeof *b); if (!b) return E_OUTOFMEMORY;
    b->o.vtbl = buffer_vtbl; b->o.refs = 1; b->max = max; b->data = malloc(max ? max : 1);
    *out = b; return S_OK;
}

/* Calls through another object's vtable (the C# side may hand back any IMFMediaBuffer). */
#define VT(p) (*(void ***)(p))
typedef HRESULT (*lock_fn)(void *, uint8_t **, uint32_t *, uint32_t *);
typedef uint32_t (*rel_fn)(void *);

/* ---- IMFSample ---- */
typedef struct { Obj o; Store st; int64_t time, dur; uint32_t flags; void *bufs[8]; int nbuf; } Sample;
static HRESULT s_QI(Sample *s, const GUID *iid, void **out) { return qi(&s->o, iid, out, &IID_IMFSample, 1); }
static HRESULT s_RemoveAllBuffers(Sample *s) { for (int i = 0; i < s->nbuf; i++) ((rel_fn)VT(s->bufs[i])[2])(s->bufs[i]); s->nbuf = 0; return S_OK; }
static uint32_t s_Release(Sample *s) { int r = __sync_sub_and_fetch(&s->o.refs, 1); if (r == 0) { s_RemoveAllBuffers(s); store_clear(&s->st); free(s); } return r; }
static HRESULT s_GetSampleFlags(Sample *s, uint32_t *f) { *f = s->flags; return S_OK; }
static HRESULT s_SetSampleFlags(Sample *s, uint32_t f) { s->flags = f; return S_OK; }
static HRESULT s_GetSampleTime(Sample *s, int64_t *t) { *t = s->time; return S_OK; }
static HRESULT s_SetSampleTime(Sample *s, int64_t t) { s->time = t; return S_OK; }
static HRESULT s_GetSampleDuration(Sample *s, int64_t *t) { *t = s->dur; return S_OK; }
static HRESULT s_SetSampleDuration(Sample *s, int64_t t) { s->dur = t; return S_OK; }
static HRESULT s_GetBufferCount(Sample *s, uint32_t *n) { *n = s->nbuf; return S_OK; }
static HRESULT s_GetBufferByIndex(Sample *s, uint32_t i, void **out) {
    if ((int)i >= s->nbuf) return E_INVALIDARG; ((fn)VT(s->bufs[i])[1])(s->bufs[i]); *out = s->bufs[i]; return S_OK;
}
/* Only single-buffer samples are made here, so the contiguous buffer is the first one. */
static HRESULT s_ConvertToContiguousBuffer(Sample *s, void **out) { if (s->nbuf != 1) return E_NOTIMPL; return s_GetBufferByIndex(s, 0, out); }
static HRESULT s_AddBuffer(Sample *s, void *b) {
    if (!b) return E_POINTER; if (s->nbuf == 8) return E_OUTOFMEMORY;
    ((fn)VT(b)[1])(b); s->bufs[s->nbuf++] = b; return S_OK;
}
static void *sample_vtbl[] = { s_QI, addref, s_Release, ATTR_SLOTS,
    s_GetSampleFlags, s_SetSampleFlags, s_GetSampleTime, s_SetSampleTime, s_GetSampleDuration, s_SetSampleDuration,
    s_GetBufferCount, s_GetBufferByIndex, s_ConvertToContiguousBuffer, s_AddBuffer, notimpl, s_RemoveAllBuffers, notimpl, notimpl };

HRESULT MFCreateSample(void **out) {
    Sample *s = calloc(1, sizeof *s); if (!s) return E_OUTOFMEMORY;
    s->o.vtbl = sample_vtbl; s->o.refs = 1; *out = s; return S_OK;
}

/* ---- IMFMediaType ---- */
typedef struct { Obj o; Store st; } MediaType;
static HRESULT t_QI(MediaType *t, const GUID *iid, void **out) { return qi(&t->o, iid, out, &IID_IMFMediaType, 1); }
static uint32_t t_Release(MediaType *t) { int r = __sync_sub_and_fetch(&t->o.refs, 1); if (r == 0) { store_clear(&t->st); free(t); } return r; }
static HRESULT t_GetMajorType(MediaType *t, GUID *g) { return a_GetGUID(t, &MF_MT_MAJOR_TYPE, g); }
static void *type_vtbl[] = { t_QI, addref, t_Release, ATTR_SLOTS, t_GetMajorType, notimpl, notimpl, notimpl, notimpl };

HRESULT MFCreateMediaType(void **out) {
    MediaType *t = calloc(1, sizeof *t); if (!t) return E_OUTOFMEMORY;
    t->o.vtbl = type_vtbl; t->o.refs = 1; *out = t; return S_OK;
}

/* Reads one attribute from any IMFAttributes-derived object through its vtable (slots 7, 8, 10). */
static HRESULT get_u32(void *o, const GUID *k, uint32_t *v) { return ((HRESULT (*)(void *, const GUID *, uint32_t *))VT(o)[7])(o, k, v); }
static HRESULT get_u64(void *o, const GUID *k, uint64_t *v) { return ((HRESULT (*)(void *, const GUID *, uint64_t *))VT(o)[8])(o, k, v); }
static HRESULT get_guid(void *o, const GUID *k, GUID *v) { return ((HRESULT (*)(void *, const GUID *, GUID *))VT(o)[10])(o, k, v); }

/* ---- the encoder transform: IMFTransform vtable at offset 0, ICodecAPI vtable second ---- */
typedef struct {
    Obj o; void **codec_vtbl;
    MediaType *out_type; int in_set;
    int width, height, fps, kbps, gop, force_key;
    x264_t *enc; x264_picture_t pic;
    uint8_t *pending; int pending_len, pending_cap, pending_key; int64_t pending_time, pending_dur;
} Encoder;
#define ENC_FROM_CODEC(p) ((Encoder *)((char *)(p) - offsetof(Encoder, codec_vtbl)))

static HRESULT e_QI(Encoder *e, const GUID *iid, void **out) {
    if (EQ(iid, &IID_IUnknown) || EQ(iid, &IID_IMFTransform)) { addref(&e->o); *out = e; return S_OK; }
    if (EQ(iid, &IID_ICodecAPI)) { addref(&e->o); *out = &e->codec_vtbl; return S_OK; }
    *out = NULL; return E_NOINTERFACE;
}
static uint32_t e_Release(Encoder *e) {
    int r = __sync_sub_and_fetch(&e->o.refs, 1);
    if (r == 0) { if (e->enc) { x264_encoder_close(e->enc); x264_picture_clean(&e->pic); } if (e->out_type) t_Release(e->out_type); free(e->pending); free(e); }
    return r;
}
static HRESULT e_GetStreamLimits(Encoder *e, uint32_t *a, uint32_t *b, uint32_t *c, uint32_t *d) { *a = *b = *c = *d = 1; return S_OK; }
static HRESULT e_GetStreamCount(Encoder *e, uint32_t *i, uint32_t *o) { *i = *o = 1; return S_OK; }
typedef struct { uint32_t dwFlags, cbSize, cbAlignment; } OutInfo;
static HRESULT e_GetOutputStreamInfo(Encoder *e, uint32_t id, OutInfo *info) {
    if (id) return MF_E_INVALIDSTREAMNUMBER;
    info->dwFlags = 1 | 2; /* WHOLE_SAMPLES | SINGLE_SAMPLE_PER_BUFFER: the caller provides samples */
    info->cbSize = e->width ? (uint32_t)(e->width * e->height * 2) : 0; info->cbAlignment = 0; return S_OK;
}
static HRESULT e_GetOutputCurrentType(Encoder *e, uint32_t id, void **out) {
    if (id) return MF_E_INVALIDSTREAMNUMBER; if (!e->out_type) return MF_E_TRANSFORM_TYPE_NOT_SET;
    addref(&e->out_type->o); *out = e->out_type; return S_OK;
}
static HRESULT e_GetOutputAvailableType(Encoder *e, uint32_t id, uint32_t idx, void **out) {
    if (id) return MF_E_INVALIDSTREAMNUMBER; if (idx > 0) return MF_E_NO_MORE_TYPES;
    MediaType *t; MFCreateMediaType((void **)&t);
    if (e->out_type) store_copy(&t->st, &e->out_type->st);
    else { a_SetGUID(t, &MF_MT_MAJOR_TYPE, &MFMediaType_Video); a_SetGUID(t, &MF_MT_SUBTYPE, &MFVideoFormat_H264); }
    *out = t; return S_OK;
}
static HRESULT e_SetOutputType(Encoder *e, uint32_t id, void *type, uint32_t flags) {
    if (id) return MF_E_INVALIDSTREAMNUMBER; if (!type) return E_INVALIDARG;
    GUID major, sub; uint64_t size, rate; uint32_t br = 0;
    if (get_guid(type, &MF_MT_MAJOR_TYPE, &major) || !EQ(&major, &MFMediaType_Video)) return MF_E_INVALIDMEDIATYPE;
    if (get_guid(type, &MF_MT_SUBTYPE, &sub) || !EQ(&sub, &MFVideoFormat_H264)) return MF_E_INVALIDMEDIATYPE;
    if (get_u64(type, &MF_MT_FRAME_SIZE, &size) || get_u64(type, &MF_MT_FRAME_RATE, &rate)) return MF_E_INVALIDMEDIATYPE;
    get_u32(type, &MF_MT_AVG_BITRATE, &br);
    if (flags & 1) return S_OK; /* MFT_SET_TYPE_TEST_ONLY */
    int w = (int)(size >> 32), h = (int)(uint32_t)size;
    if (w <= 0 || h <= 0 || (w & 1) || (h & 1)) return MF_E_INVALIDMEDIATYPE;
    e->width = w; e->height = h; e->fps = (uint32_t)rate ? (int)((rate >> 32) / (uint32_t)rate) : 30; if (e->fps <= 0) e->fps = 30;
    if (br) e->kbps = br / 1000;
    /* Keep our own copy: the caller releases its type right after. */
    if (e->out_type) t_Release(e->out_type);
    MFCreateMediaType((void **)&e->out_type);
    a_SetGUID(e->out_type, &MF_MT_MAJOR_TYPE, &major); a_SetGUID(e->out_type, &MF_MT_SUBTYPE, &sub);
    a_SetUINT64(e->out_type, &MF_MT_FRAME_SIZE, size); a_SetUINT64(e->out_type, &MF_MT_FRAME_RATE, rate);
    if (br) a_SetUINT32(e->out_type, &MF_MT_AVG_BITRATE, br);
    return S_OK;
}
static void apply_rate(x264_param_t *p, int kbps, int fps) {
    p->rc.i_rc_method = X264_RC_ABR; p->rc.i_bitrate = kbps; p->rc.i_vbv_max_bitrate = kbps;
    p->rc.i_vbv_buffer_size = kbps / (fps > 0 ? fps : 30) * 2 + 1; /* CBR: a two-frame VBV */
}
static HRESULT open_encoder(Encoder *e) {
    x264_param_t p;
    if (x264_param_default_preset(&p, "ultrafast", "zerolatency") < 0) return E_FAIL;
    p.i_width = e->width; p.i_height = e->height; p.i_csp = X264_CSP_NV12;
    p.i_fps_num = e->fps; p.i_fps_den = 1; p.i_keyint_max = e->gop > 0 ? e->gop : e->fps * 300; p.i_threads = 1;
    p.b_repeat_headers = 1; p.b_annexb = 1; p.i_log_level = X264_LOG_NONE;
    p.vui.i_colmatrix = 1; p.vui.i_colorprim = 1; p.vui.i_transfer = 1; p.vui.b_fullrange = 0; /* BT.709 limited */
    apply_rate(&p, e->kbps > 0 ? e->kbps : 2500, e->fps);
    if (x264_param_apply_profile(&p, "baseline") < 0) return E_FAIL;
    e->enc = x264_encoder_open(&p); if (!e->enc) return E_FAIL;
    x264_picture_alloc(&e->pic, X264_CSP_NV12, e->width, e->height);
    /* Publish SPS/PPS (Annex B) on the current output type as MF_MT_MPEG_SEQUENCE_HEADER. */
    x264_nal_t *nal; int n;
    if (x264_encoder_headers(e->enc, &nal, &n) >= 0) {
        int len = 0; for (int i = 0; i < n; i++) if (nal[i].i_type == NAL_SPS || nal[i].i_type == NAL_PPS) len += nal[i].i_payload;
        uint8_t *h = malloc(len ? len : 1), *q = h;
        for (int i = 0; i < n; i++) if (nal[i].i_type == NAL_SPS || nal[i].i_type == NAL_PPS) { memcpy(q, nal[i].p_payload, nal[i].i_payload); q += nal[i].i_payload; }
        if (len) a_SetBlob(e->out_type, &MF_MT_MPEG_SEQUENCE_HEADER, h, len);
        free(h);
    }
    return S_OK;
}
static HRESULT e_SetInputType(Encoder *e, uint32_t id, void *type, uint32_t flags) {
    if (id) return MF_E_INVALIDSTREAMNUMBER; if (!type) return E_INVALIDARG;
    if (!e->out_type) return MF_E_TRANSFORM_TYPE_NOT_SET; /* like the Windows encoder: output type first */
    GUID major, sub; uint64_t size;
    if (get_guid(type, &MF_MT_MAJOR_TYPE, &major) || !EQ(&major, &MFMediaType_Video)) return MF_E_INVALIDMEDIATYPE;
    if (get_guid(type, &MF_MT_SUBTYPE, &sub) || !EQ(&sub, &MFVideoFormat_NV12)) return MF_E_INVALIDMEDIATYPE;
    if (get_u64(type, &MF_MT_FRAME_SIZE, &size) || (int)(size >> 32) != e->width || (int)(uint32_t)size != e->height) return MF_E_INVALIDMEDIATYPE;
    if (flags & 1) return S_OK;
    if (!e->enc) { HRESULT hr = open_encoder(e); if (hr) return hr; }
    e->in_set = 1; return S_OK;
}
static HRESULT e_ProcessMessage(Encoder *e, uint32_t msg, uintptr_t param) {
    if (msg == 0) e->pending_len = 0; /* FLUSH drops what was not yet pulled */
    return S_OK;
}
static HRESULT e_ProcessInput(Encoder *e, uint32_t id, void *sample, uint32_t flags) {
    if (id) return MF_E_INVALIDSTREAMNUMBER; if (!sample) return E_POINTER;
    if (!e->in_set || !e->enc) return MF_E_TRANSFORM_TYPE_NOT_SET;
    if (e->pending_len) return MF_E_NOTACCEPTING;
    void *buf = NULL; HRESULT hr = ((HRESULT (*)(void *, void **))VT(sample)[41])(sample, &buf); /* ConvertToContiguousBuffer */
    if (hr) return hr;
    uint8_t *data; uint32_t max, cur;
    ((lock_fn)VT(buf)[3])(buf, &data, &max, &cur);
    int ysize = e->width * e->height;
    if (cur < (uint32_t)(ysize * 3 / 2)) { ((fn)VT(buf)[4])(buf); ((rel_fn)VT(buf)[2])(buf); return E_INVALIDARG; }
    for (int y = 0; y < e->height; y++) memcpy(e->pic.img.plane[0] + y * e->pic.img.i_stride[0], data + y * e->width, e->width);
    for (int y = 0; y < e->height / 2; y++) memcpy(e->pic.img.plane[1] + y * e->pic.img.i_stride[1], data + ysize + y * e->width, e->width);
    ((fn)VT(buf)[4])(buf); ((rel_fn)VT(buf)[2])(buf);
    int64_t t = 0, d = 0;
    ((HRESULT (*)(void *, int64_t *))VT(sample)[35])(sample, &t);
    ((HRESULT (*)(void *, int64_t *))VT(sample)[37])(sample, &d);
    e->pic.i_pts = t; e->pic.i_type = e->force_key ? X264_TYPE_IDR : X264_TYPE_AUTO; e->force_key = 0;
    x264_nal_t *nal; int n; x264_picture_t out;
    int size = x264_encoder_encode(e->enc, &nal, &n, &e->pic, &out);
    if (size < 0) return E_FAIL;
    if (size > 0) {
        if (size > e->pending_cap) { e->pending = realloc(e->pending, size); e->pending_cap = size; }
        memcpy(e->pending, nal[0].p_payload, size); /* x264 keeps the NALs of one frame contiguous */
        e->pending_len = size; e->pending_key = out.b_keyframe; e->pending_time = t; e->pending_dur = d;
    }
    return S_OK;
}
typedef struct { uint32_t dwStreamID; void *pSample; uint32_t dwStatus; void *pEvents; } OutBuf;
static HRESULT e_ProcessOutput(Encoder *e, uint32_t flags, uint32_t count, OutBuf *outs, uint32_t *status) {
    if (status) *status = 0;
    if (count != 1 || !outs) return E_INVALIDARG;
    if (!e->pending_len) return MF_E_TRANSFORM_NEED_MORE_INPUT;
    void *sample = outs[0].pSample; if (!sample) return E_INVALIDARG; /* the caller provides samples */
    void *buf = NULL; HRESULT hr = ((HRESULT (*)(void *, uint32_t, void **))VT(sample)[40])(sample, 0, &buf); /* GetBufferByIndex */
    if (hr) return hr;
    uint8_t *data; uint32_t max, cur;
    ((lock_fn)VT(buf)[3])(buf, &data, &max, &cur);
    if (max < (uint32_t)e->pending_len) { ((fn)VT(buf)[4])(buf); ((rel_fn)VT(buf)[2])(buf); return MF_E_BUFFERTOOSMALL; }
    memcpy(data, e->pending, e->pending_len);
    ((fn)VT(buf)[4])(buf);
    ((HRESULT (*)(void *, uint32_t))VT(buf)[6])(buf, e->pending_len);
    ((rel_fn)VT(buf)[2])(buf);
    ((HRESULT (*)(void *, int64_t))VT(sample)[36])(sample, e->pending_time);
    ((HRESULT (*)(void *, int64_t))VT(sample)[38])(sample, e->pending_dur);
    if (e->pending_key) ((HRESULT (*)(void *, const GUID *, uint32_t))VT(sample)[21])(sample, &MFSampleExtension_CleanPoint, 1);
    outs[0].dwStatus = 0; e->pending_len = 0; return S_OK;
}
static void *transform_vtbl[] = { e_QI, addref, e_Release, e_GetStreamLimits, e_GetStreamCount, notimpl, notimpl,
    e_GetOutputStreamInfo, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl, e_GetOutputAvailableType,
    e_SetInputType, e_SetOutputType, notimpl, e_GetOutputCurrentType, notimpl, notimpl, notimpl, notimpl,
    e_ProcessMessage, e_ProcessInput, e_ProcessOutput };

/* ICodecAPI: values arrive as VARIANT* (vt at offset 0, value at offset 8). */
static HRESULT c_QI(void *c, const GUID *iid, void **out) { return e_QI(ENC_FROM_CODEC(c), iid, out); }
static uint32_t c_AddRef(void *c) { return addref(&ENC_FROM_CODEC(c)->o); }
static uint32_t c_Release(void *c) { return e_Release(ENC_FROM_CODEC(c)); }
static uint32_t variant_u32(const uint8_t *v) {
    uint16_t vt = *(const uint16_t *)v;
    if (vt == 11) return *(const int16_t *)(v + 8) != 0; /* VT_BOOL */
    if (vt == 21 || vt == 20) return (uint32_t)*(const uint64_t *)(v + 8);
    return *(const uint32_t *)(v + 8);
}
static HRESULT c_SetValue(void *c, const GUID *api, const uint8_t *v) {
    Encoder *e = ENC_FROM_CODEC(c); if (!api || !v) return E_POINTER;
    uint32_t val = variant_u32(v);
    if (EQ(api, &CODECAPI_AVEncVideoForceKeyFrame)) { if (val) e->force_key = 1; return S_OK; }
    if (EQ(api, &CODECAPI_AVEncCommonMeanBitRate)) {
        if (!val) return E_INVALIDARG; e->kbps = val / 1000; if (e->kbps < 1) e->kbps = 1;
        if (e->enc) { x264_param_t p; x264_encoder_parameters(e->enc, &p); apply_rate(&p, e->kbps, e->fps); if (x264_encoder_reconfig(e->enc, &p) < 0) return E_FAIL; }
        return S_OK;
    }
    if (EQ(api, &CODECAPI_AVEncMPVGOPSize)) { e->gop = (int)val; return S_OK; }
    if (EQ(api, &CODECAPI_AVEncCommonRateControlMode)) return val == 0 ? S_OK : E_INVALIDARG; /* CBR only */
    if (EQ(api, &CODECAPI_AVLowLatencyMode)) return S_OK; /* always zero latency */
    return E_NOTIMPL;
}
static void *codec_vtbl[] = { c_QI, c_AddRef, c_Release, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl,
    c_SetValue, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl };

/* ---- IMFActivate for the one enumerated encoder ---- */
typedef struct { Obj o; Store st; Encoder *obj; } Activate;
static HRESULT v_QI(Activate *a, const GUID *iid, void **out) { return qi(&a->o, iid, out, &IID_IMFActivate, 1); }
static uint32_t v_Release(Activate *a) { int r = __sync_sub_and_fetch(&a->o.refs, 1); if (r == 0) { if (a->obj) e_Release(a->obj); store_clear(&a->st); free(a); } return r; }
static HRESULT v_ActivateObject(Activate *a, const GUID *iid, void **out) {
    if (!a->obj) {
        Encoder *e = calloc(1, sizeof *e); if (!e) return E_OUTOFMEMORY;
        e->o.vtbl = transform_vtbl; e->o.refs = 1; e->codec_vtbl = codec_vtbl; e->kbps = 2500; a->obj = e;
    }
    return e_QI(a->obj, iid, out);
}
static HRESULT v_ShutdownObject(Activate *a) { if (a->obj) { e_Release(a->obj); a->obj = NULL; } return S_OK; }
static HRESULT v_DetachObject(Activate *a) { a->obj = NULL; return S_OK; }
static void *activate_vtbl[] = { v_QI, addref, v_Release, ATTR_SLOTS, v_ActivateObject, v_ShutdownObject, v_DetachObject };

/* ---- exports ---- */
HRESULT MFStartup(uint32_t version, uint32_t flags) { return (version >> 16) == 2 ? S_OK : (HRESULT)0xC00D36E3; /* MF_E_BAD_STARTUP_VERSION */ }
HRESULT MFShutdown(void) { return S_OK; }

typedef struct { GUID major, sub; } TypeInfo;
HRESULT MFTEnumEx(GUID category, uint32_t flags, const TypeInfo *in, const TypeInfo *out, void ***activates, uint32_t *count) {
    if (!activates || !count) return E_POINTER;
    *activates = NULL; *count = 0;
    int match = EQ(&category, &MFT_CATEGORY_VIDEO_ENCODER) && (flags == 0 || (flags & 1))
        && (!in || (EQ(&in->major, &MFMediaType_Video) && EQ(&in->sub, &MFVideoFormat_NV12)))
        && (!out || (EQ(&out->major, &MFMediaType_Video) && EQ(&out->sub, &MFVideoFormat_H264)));
    if (!match) return S_OK;
    Activate *a = calloc(1, sizeof *a); if (!a) return E_OUTOFMEMORY;
    a->o.vtbl = activate_vtbl; a->o.refs = 1;
    static const char name[] = "H.264 encoder MFT stand-in (libx264)";
    uint16_t wname[sizeof name]; for (size_t i = 0; i < sizeof name; i++) wname[i] = (uint8_t)name[i];
    a_SetString(a, &MFT_FRIENDLY_NAME_Attribute, wname);
    *activates = malloc(sizeof(void *)); /* freed with CoTaskMemFree (free under Mono) */
    (*activates)[0] = a; *count = 1; return S_OK;
}
