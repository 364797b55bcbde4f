/*
 * Stand-in for CSPM.DLL, the client library of the property manager server, which can't be had
 * here. Each store is an XML file: type "GLOBAL" is the global store (the file named by
 * CSPM_GLOBAL_STORE, else global.xml in the working folder); any other type is the path of a
 * store file such as events.xml. A property path "A/B/C" is the element C inside B inside A under
 * the file's root element. Every change is written to the file at once; PMFlush writes it again.
 * The stand-in holds no key: an encrypted read or write gives nothing, and the licence calls
 * always refuse.
 */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <libxml/parser.h>
#include <libxml/tree.h>

typedef struct Store { char *type; char *file; xmlDocPtr doc; struct Store *next; } Store;
static Store *stores;

static const char *file_of(const char *type)
{
	const char *global = getenv("CSPM_GLOBAL_STORE");
	if (strcmp(type, "GLOBAL") != 0)
		return type;
	return global && *global ? global : "global.xml";
}

static Store *open_store(const char *type)
{
	Store *s;
	FILE *f;
	for (s = stores; s; s = s->next)
		if (strcmp(s->type, type) == 0)
			return s;
	s = calloc(1, sizeof *s);
	s->type = strdup(type);
	s->file = strdup(file_of(type));
	if ((f = fopen(s->file, "r")) != NULL) {
		fclose(f);
		s->doc = xmlReadFile(s->file, NULL, XML_PARSE_NOBLANKS);
	} else if ((f = fopen(s->file, "w")) != NULL) {
		fclose(f);
		remove(s->file);
	} else {
		free(s->type); free(s->file); free(s);
		return NULL;
	}
	if (s->doc == NULL) {
		s->doc = xmlNewDoc(BAD_CAST "1.0");
		xmlDocSetRootElement(s->doc, xmlNewNode(NULL, BAD_CAST "Properties"));
	}
	s->next = stores;
	stores = s;
	return s;
}

static int save(Store *s)
{
	return xmlSaveFormatFileEnc(s->file, s->doc, "UTF-8", 1) >= 0;
}

/* Finds the element a path names; with create set, the missing elements are added. */
static xmlNodePtr find(Store *s, const char *path, int create)
{
	xmlNodePtr node = xmlDocGetRootElement(s->doc), child;
	char *copy = strdup(path), *save_ptr = NULL, *name;
	for (name = strtok_r(copy, "/", &save_ptr); name && node; name = strtok_r(NULL, "/", &save_ptr)) {
		for (child = node->children; child; child = child->next)
			if (child->type == XML_ELEMENT_NODE && strcmp((const char *)child->name, name) == 0)
				break;
		if (child == NULL && create)
			child = xmlNewChild(node, NULL, BAD_CAST name, NULL);
		node = child;
	}
	free(copy);
	return node;
}

static int has_elements(xmlNodePtr node)
{
	for (node = node->children; node; node = node->next)
		if (node->type == XML_ELEMENT_NODE)
			return 1;
	return 0;
}

/* #107: opens the global store; 0 when it can't be opened. */
int PMInitialize(const char *password)
{
	return open_store("GLOBAL") != NULL;
}

/* #108 */
int PMSetProperty(const char *type, const char *path, const char *value, int encrypt)
{
	Store *s = open_store(type);
	xmlNodePtr node;
	if (s == NULL || encrypt)
		return 0;
	node = find(s, path, 1);
	xmlNodeSetContent(node, NULL);
	xmlNodeAddContent(node, BAD_CAST (value ? value : ""));
	return save(s);
}

/* #109: *value is replaced by a malloc'ed string, empty when the property is missing. */
int PMGetProperty(const char *type, const char *path, char **value, int decrypt)
{
	Store *s = open_store(type);
	xmlNodePtr node = (s && !decrypt) ? find(s, path, 0) : NULL;
	xmlChar *text = (node && !has_elements(node)) ? xmlNodeGetContent(node) : NULL;
	free(*value);
	*value = strdup(text ? (const char *)text : "");
	xmlFree(text);
	return text != NULL;
}

/* #110: with onlyIfEmpty set, an element that still holds elements stays. */
int PMDeleteProperty(const char *type, const char *path, int onlyIfEmpty)
{
	Store *s = open_store(type);
	xmlNodePtr node = s ? find(s, path, 0) : NULL;
	if (node == NULL || node == xmlDocGetRootElement(s->doc) || (onlyIfEmpty && has_elements(node)))
		return 0;
	xmlUnlinkNode(node);
	xmlFreeNode(node);
	return save(s);
}

/* #111 */
int PMFlush(const char *type)
{
	Store *s = open_store(type);
	return s != NULL && save(s);
}

/* The licence calls: no licence can be checked here, so it is never valid and always expired. */
int PMIsLicenseFileValid(void)
{
	return 0;
}

int PMHasLicenseFileExpired(void)
{
	return 1;
}
