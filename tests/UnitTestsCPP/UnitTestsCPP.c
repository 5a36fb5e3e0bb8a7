/* UnitTestsCPP: the native test library that 009_UnitTestsCS/src/UnitTest1.cs calls through
   DllImport("UnitTestsCPP.dll"). Each routine works on four floats at once and writes into
   results: sine, cosine, natural logarithm, and ten to the power of each input. */
#include <math.h>

#define N 4

void tsin_ps(float *results, const float *x)
{
    for (int i = 0; i < N; i++) results[i] = sinf(x[i]);
}

void tcos_ps(float *results, const float *x)
{
    for (int i = 0; i < N; i++) results[i] = cosf(x[i]);
}

void tlog_ps(float *results, const float *x)
{
    for (int i = 0; i < N; i++) results[i] = logf(x[i]);
}

void tpow_ps(float *results, const float *x)
{
    for (int i = 0; i < N; i++) results[i] = powf(10.0f, x[i]);
}

void tpow10_ps(float *results, const float *x)
{
    for (int i = 0; i < N; i++) results[i] = powf(10.0f, x[i]);
}
