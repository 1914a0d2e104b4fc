using System.Globalization;
using System.Reflection;
using System.Threading;
using Xunit.Sdk;

// O código da biblioteca espera a cultura pt-BR na thread que o chama.
public class CulturaPtBR : BeforeAfterTestAttribute
{
    public override void Before(MethodInfo oMetodo)
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
    }
}
