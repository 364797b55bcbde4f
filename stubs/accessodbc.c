/*
 * Stand-in for the "Microsoft Access Driver (*.mdb)" ODBC driver: SQLDriverConnect rewrites the
 * connection string's DBQ= to Database= and hands on to the SQLite ODBC driver this library is
 * linked against, which serves every other call.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <sql.h>

SQLRETURN SQLDriverConnect(SQLHDBC dbc, SQLHWND window, SQLCHAR *in, SQLSMALLINT inLength,
	SQLCHAR *out, SQLSMALLINT outMax, SQLSMALLINT *outLength, SQLUSMALLINT completion)
{
	SQLRETURN (*next)(SQLHDBC, SQLHWND, SQLCHAR *, SQLSMALLINT, SQLCHAR *, SQLSMALLINT, SQLSMALLINT *, SQLUSMALLINT)
		= dlsym(RTLD_NEXT, "SQLDriverConnect");
	size_t length = inLength == SQL_NTS ? strlen((char *)in) : (size_t)inLength;
	char *text = calloc(length + 1, 1), *rewritten = calloc(2 * length + 16, 1), *p, *q = rewritten;
	SQLRETURN result;
	memcpy(text, in, length);
	for (p = text; *p; )
		if (strncasecmp(p, "DBQ=", 4) == 0 && (p == text || p[-1] == ';')) {
			q = stpcpy(q, "Database=");
			p += 4;
		} else
			*q++ = *p++;
	result = next(dbc, window, (SQLCHAR *)rewritten, SQL_NTS, out, outMax, outLength, completion);
	free(text);
	free(rewritten);
	return result;
}
