/* Stands in for the native Ultrasonic codec library (libUltrasonic.so) that UltraSonicAndroid
 * imports and that can't be had. Own code, written from its callers; the build
 * (Game.csproj) compiles it with gcc and copies it beside the binaries.
 *
 * The sound: phase-continuous tones at 44100 Hz. A preamble of PRE_HZ for 200 ms, then 46 bits of
 * 20 ms each, BIT0_HZ or BIT1_HZ, most significant first: the index of the length value (3 bits),
 * the code (35 bits, zero-padded) and a CRC-8 of both (8 bits). 49392 samples in all.
 *
 * The receiver takes 1024-sample frames of 16-bit audio. After it answers Continue the caller slides
 * the frame by 235 samples, so only the last 235 are new; any other frame starts the stream afresh.
 * (When the caller runs out of samples it has shifted the frame already, and shifts it again once
 * new ones come: such a frame repeats the 235 samples before the new ones.)
 * It looks for 441-sample blocks (10 ms) of the preamble tone; after three in a row it keeps the
 * samples of one whole message, then finds where the preamble ends and reads the bits. It answers
 * Continue while it listens, Success for a message whose check holds, Giveup for one that fails.
 */
#include <math.h>
#include <stdint.h>
#include <string.h>

#define PI 3.14159265358979323846
#define RATE 44100
#define BLOCK 441 /* 100 Hz bins: each tone below sits on a bin */
#define PRE_HZ 18000
#define BIT0_HZ 18700
#define BIT1_HZ 19400
#define PRE_LEN (20 * BLOCK)
#define SYM_LEN (2 * BLOCK)
#define BITS 46
#define MSG_LEN (PRE_LEN + BITS * SYM_LEN) /* under the 52207 samples the caller takes */
#define RAMP 220                           /* fade in and out, against clicks */
#define CAPTURE (MSG_LEN + BLOCK)
#define FRAME 1024
#define SLIDE 235

enum { GIVEUP, CONTINUE, SUCCESS };

static const int len_values[8] = {7, 11, 18, 21, 28, 32, 40, 55};
static const int widths[8] = {4, 6, 10, 12, 18, 20, 25, 35};

/* CRC-8 (polynomial 0x07) of the 38 bits index << 35 | code. */
static uint8_t check_of(uint64_t v)
{
    uint8_t c = 0;
    for (int i = 37; i >= 0; i--) {
        int top = ((v >> i) & 1) ^ (c >> 7);
        c = (uint8_t)((c << 1) ^ (top ? 0x07 : 0));
    }
    return c;
}

/* ---- sending ---- */

/* The caller copies as many samples as it asks for, even from the last chunk: room for that. */
static float wave[MSG_LEN + 65536];
static int wave_len, wave_pos;

/* Makes the wave of a code; 0 for a length value not in the list or a code wider than it. */
uint8_t SendSonicCode(uint64_t code, int32_t code_len)
{
    int idx = 0;
    while (idx < 8 && len_values[idx] != code_len) idx++;
    if (idx == 8 || (code >> widths[idx]) != 0) return 0;
    uint64_t v = (uint64_t)idx << 35 | code;
    uint64_t bits = v << 8 | check_of(v);
    double phase = 0;
    for (int n = 0; n < MSG_LEN; n++) {
        int hz = n < PRE_LEN ? PRE_HZ
               : (bits >> (BITS - 1 - (n - PRE_LEN) / SYM_LEN)) & 1 ? BIT1_HZ : BIT0_HZ;
        int edge = n < MSG_LEN - 1 - n ? n : MSG_LEN - 1 - n;
        phase = fmod(phase + 2 * PI * hz / RATE, 2 * PI);
        wave[n] = (float)(0.8 * (edge < RAMP ? (double)edge / RAMP : 1.0) * sin(phase));
    }
    wave_len = MSG_LEN;
    wave_pos = 0;
    return 1;
}

/* Points pbuf at the next chunk of at most len float samples; returns its length, 0 when done. */
uint16_t GetCodeWave(float **pbuf, uint16_t len)
{
    int n = wave_len - wave_pos;
    if (n > len) n = len;
    if (n <= 0) return 0;
    *pbuf = wave + wave_pos;
    wave_pos += n;
    return (uint16_t)n;
}

/* ---- receiving ---- */

static short cap[CAPTURE];
static int ncap, armed, last_result;
static short last[FRAME];
static uint64_t got_code;
static int got_len, got;

/* The power of tone hz in n samples as a share of their energy: 1 for a pure tone on a bin. */
static double tone_share(const short *x, int n, int hz, double *mean_square)
{
    double k = 2 * cos(2 * PI * hz / RATE), s1 = 0, s2 = 0, e = 0;
    for (int i = 0; i < n; i++) {
        double s = x[i] + k * s1 - s2;
        s2 = s1;
        s1 = s;
        e += (double)x[i] * x[i];
    }
    if (mean_square) *mean_square = e / n;
    return e > 0 ? (s1 * s1 + s2 * s2 - k * s1 * s2) / (n / 2.0 * e) : 0;
}

/* Reads the message kept in cap; 1 when its check holds. */
static int decode_capture(void)
{
    /* A window half in the preamble holds a quarter of the tone's power: that marks its end. */
    int x = 0;
    while (x + BLOCK <= ncap && tone_share(cap + x, BLOCK, PRE_HZ, 0) >= 0.25) x += 21;
    int start = x + BLOCK / 2 - 10;
    if (start + BITS * SYM_LEN > ncap) return 0;
    uint64_t bits = 0;
    for (int i = 0; i < BITS; i++) {
        const short *s = cap + start + i * SYM_LEN + (SYM_LEN - BLOCK) / 2;
        double p0 = tone_share(s, BLOCK, BIT0_HZ, 0), p1 = tone_share(s, BLOCK, BIT1_HZ, 0);
        if (p0 + p1 < 0.5) return 0;
        bits = bits << 1 | (p1 > p0);
    }
    uint64_t v = bits >> 8, code = v & ((1ULL << 35) - 1);
    int idx = (int)(v >> 35);
    if (check_of(v) != (bits & 0xff) || (code >> widths[idx]) != 0) return 0;
    got_code = code;
    got_len = len_values[idx];
    got = 1;
    return 1;
}

/* Takes a frame of 1024 samples: 0 Giveup, 1 Continue, 2 Success (then BitmapDecode). */
int SonicDecode(short *frame)
{
    int slid = last_result == CONTINUE
            && (!memcmp(frame, last + SLIDE, (FRAME - SLIDE) * sizeof(short))
                || (!memcmp(frame, last + 2 * SLIDE, (FRAME - 2 * SLIDE) * sizeof(short))
                    && !memcmp(frame + FRAME - 2 * SLIDE, last + FRAME - SLIDE, SLIDE * sizeof(short))));
    const short *fresh = slid ? frame + FRAME - SLIDE : frame;
    int n = slid ? SLIDE : FRAME, result = CONTINUE;
    if (!slid) ncap = armed = 0;
    memcpy(last, frame, sizeof last);
    for (int i = 0; i < n && result == CONTINUE; i++) {
        cap[ncap++] = fresh[i];
        if (armed) {
            if (ncap == CAPTURE) {
                result = decode_capture() ? SUCCESS : GIVEUP;
                ncap = armed = 0;
            }
        } else if (ncap % BLOCK == 0) {
            double ms;
            if (tone_share(cap + ncap - BLOCK, BLOCK, PRE_HZ, &ms) < 0.5 || ms < 1e4) ncap = 0;
            else if (ncap >= 3 * BLOCK) armed = 1;
        }
    }
    last_result = result;
    return result;
}

/* Hands out the code and length value of the last message decoded; 1 when there is one. */
uint8_t BitmapDecode(uint64_t *data, uint8_t *len)
{
    if (!got) return 0;
    data[0] = got_code;
    *len = (uint8_t)got_len;
    got = 0;
    return 1;
}
