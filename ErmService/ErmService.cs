using System.ServiceProcess;
using ErmClassLibrary;

namespace Garmerio.ERM.Service
{
    /// <summary>
    /// The Windows service host: hands the service manager's start and stop to ErmClass.
    /// </summary>
    public class ErmService : ServiceBase
    {
        private readonly ErmClass _ermClass = new ErmClass();

        public ErmService()
        {
            ServiceName = "ErmService";
        }

        protected override void OnStart(string[] args)
        {
            _ermClass.Start();
        }

        protected override void OnStop()
        {
            _ermClass.Stop();
        }

        public static void Main()
        {
            ServiceBase.Run(new ErmService());
        }
    }
}
