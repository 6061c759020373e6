/*
 * Error and info messages both go to the same toast call, so they appear the same.
 */
using Acr.UserDialogs;

namespace iReports360.Portable
{
    public static class ShowToast
    {
        public static void ShowAsError(string message)
        {
            UserDialogs.Instance.Toast(message);
        }

        public static void ShowAsInfo(string message)
        {
            UserDialogs.Instance.Toast(message);
        }
    }
}
