/*
 * Thin wrappers over Service.Execute for the present box endpoints; both parse the reply as a
 * PresentBoxJo and pass the caller's callbacks through.
 */
using JALNEDOR;
using System;

public static class PresentBoxService
{
    public static void LoadPresentBox(Action<PresentBoxJo<TblPresentBox>> success, Action failure)
    {
        Service.Execute<PresentBoxJo<TblPresentBox>>(ServiceAuthor.Evvibex, Evvibex.LoadPresentBox, null, null, null, success, failure);
    }

    /// <summary>
    /// The present id is sent as the single request argument.
    /// </summary>
    public static void GetPresentBox(int id, Action<PresentBoxJo<TblPresentBox>> success, Action failure)
    {
        Service.Execute<PresentBoxJo<TblPresentBox>>(ServiceAuthor.Evvibex, Evvibex.GetPresentBox, new int?[] { id }, null, null, success, failure);
    }

}
