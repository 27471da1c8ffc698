/*
 * Ixtezo.Sycle.Kiki: the program's own native library.
 *
 * A spline through given points (Route.ApplySpline resamples the route's grades with it), and the
 * Strava client id and secret, which the library keeps hidden: none is included, so their sizes
 * are 0 and nothing is written.
 */
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define KIKI_EXPORT __declspec(dllexport)
#else
#define KIKI_EXPORT __attribute__((visibility("default")))
#endif

static double *sX;
static double *sY;
static double *sM; /* second derivatives at the points; all 0 for straight lines */
static int sLength;

/* Keeps a natural cubic spline (cubic != 0) or straight lines through the points, x ascending. */
KIKI_EXPORT void SetSplineData(const double *x, const double *y, int length, int cubic)
{
	int i;
	free(sX);
	free(sY);
	free(sM);
	sLength = length > 0 ? length : 0;
	sX = malloc(sizeof(double) * (sLength + 1));
	sY = malloc(sizeof(double) * (sLength + 1));
	sM = calloc(sLength + 1, sizeof(double));
	memcpy(sX, x, sizeof(double) * sLength);
	memcpy(sY, y, sizeof(double) * sLength);
	if (cubic && sLength > 2) {
		/* Tridiagonal system for the inner second derivatives (Thomas algorithm), ends at 0. */
		double *c = calloc(sLength, sizeof(double));
		double *d = calloc(sLength, sizeof(double));
		for (i = 1; i < sLength - 1; i++) {
			double h0 = sX[i] - sX[i - 1];
			double h1 = sX[i + 1] - sX[i];
			double b = 2 * (h0 + h1) - h0 * c[i - 1];
			double r = 6 * ((sY[i + 1] - sY[i]) / h1 - (sY[i] - sY[i - 1]) / h0);
			c[i] = h1 / b;
			d[i] = (r - h0 * d[i - 1]) / b;
		}
		for (i = sLength - 2; i > 0; i--) {
			sM[i] = d[i] - c[i] * sM[i + 1];
		}
		free(c);
		free(d);
	}
}

/* The spline at x, held within the first and last knot. */
KIKI_EXPORT double GetSplineAt(double x)
{
	int i = 0;
	double h, a, b;
	if (sLength == 0) {
		return 0;
	}
	if (sLength == 1) {
		return sY[0];
	}
	if (x < sX[0]) {
		x = sX[0];
	}
	if (x > sX[sLength - 1]) {
		x = sX[sLength - 1];
	}
	while (i < sLength - 2 && x > sX[i + 1]) {
		i++;
	}
	h = sX[i + 1] - sX[i];
	a = (sX[i + 1] - x) / h;
	b = (x - sX[i]) / h;
	return a * sY[i] + b * sY[i + 1] + ((a * a * a - a) * sM[i] + (b * b * b - b) * sM[i + 1]) * h * h / 6;
}

KIKI_EXPORT int GetClientIdSize(void)
{
	return 0;
}

KIKI_EXPORT int GetClientId(unsigned char *clientId, int size)
{
	(void)clientId;
	(void)size;
	return 0;
}

KIKI_EXPORT int GetClientSecretSize(void)
{
	return 0;
}

KIKI_EXPORT int GetClientSecret(unsigned char *clientSecret, int size)
{
	(void)clientSecret;
	(void)size;
	return 0;
}
