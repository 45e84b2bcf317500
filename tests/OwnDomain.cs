using System;

// Runs a test body in an AppDomain of its own with this assembly's config: ASP.NET objects made
// in-process switch their domain's configuration to the web's, which would hide the appSettings
// that other tests read.
[Serializable]
class OwnDomain
{
    private CrossAppDomainDelegate body;

    public static void Run(CrossAppDomainDelegate body)
    {
        AppDomain domain = AppDomain.CreateDomain("OwnDomain", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.DoCallBack(new OwnDomain { body = body }.Invoke);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    // A failure crosses back as a plain Exception: the assertion types are not serializable.
    private void Invoke()
    {
        try
        {
            body();
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
}
