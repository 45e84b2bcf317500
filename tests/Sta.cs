using System;
using System.Runtime.ExceptionServices;
using System.Threading;

// Runs the action on an STA thread, as the programs' UI threads are (the CA code's host forms and
// the key controls need one).
static class Sta
{
    public static void Run(Action action)
    {
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                error = ex;
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (error != null)
        {
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
