/*
 * Stand-in for the licence manager's native library (BeltaliaLM64.dll), which is an outside
 * product and cannot be had here. It stands in for a licence server, so it always refuses:
 * no product has any feature, every other call fails, and the error text says so.
 * Only the calls that the project's jobs reach are exported.
 */
#include <stdio.h>

#define LM_FAIL 0
#define LM_NOT_LICENSED 2

static const char *refusal = "No licence: the licence manager is a stand-in that grants no licence.";

unsigned int BELTALIA_Features(int product)
{
    (void)product;
    return 0;
}

int GetServerPath(char *serverPath)
{
    (void)serverPath;
    return LM_FAIL;
}

int SetDistributedLicenseFolders(const char *primaryFolder, const char *secondaryFolder)
{
    (void)primaryFolder;
    (void)secondaryFolder;
    return LM_FAIL;
}

int LMGetLastError(void)
{
    return LM_NOT_LICENSED;
}

/* The caller's buffer holds 256 characters. */
int GetErrorText(int number, char *buffer)
{
    snprintf(buffer, 256, "%s (error %d)", refusal, number);
    return LM_FAIL;
}
