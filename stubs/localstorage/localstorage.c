/* Stand-in for the browser's localStorage: the WebGL plugin's three functions over an in-memory
   store, so that TestLocalStorage runs here. */
#include <stdlib.h>
#include <string.h>

struct entry
{
    char *key, *value;
    struct entry *next;
};

static struct entry *entries;

static struct entry **find(const char *key)
{
    struct entry **at = &entries;
    while (*at && strcmp((*at)->key, key))
        at = &(*at)->next;
    return at;
}

void RemoveLocalStorage(const char *key)
{
    struct entry **at = find(key), *gone = *at;
    if (gone)
    {
        *at = gone->next;
        free(gone->key);
        free(gone->value);
        free(gone);
    }
}

void SetLocalStorage(const char *key, const char *value)
{
    RemoveLocalStorage(key);
    struct entry *added = malloc(sizeof *added);
    added->key = strdup(key);
    added->value = strdup(value);
    added->next = entries;
    entries = added;
}

/* The stored string, or an empty one, in memory that the caller frees. */
char *GetLocalStorage(const char *key)
{
    struct entry *found = *find(key);
    return strdup(found ? found->value : "");
}
