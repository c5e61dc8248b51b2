namespace BuildDictionary
{
    public partial class App : System.Windows.Application
    {

    }
}
