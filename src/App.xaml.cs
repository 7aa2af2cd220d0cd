using System.Windows;

namespace ResizableGraphInWPF
{
    public partial class App : Application
    {
    }
}
