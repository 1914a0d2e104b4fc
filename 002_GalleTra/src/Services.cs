/*
 * Controls one named Windows service on the local machine (".") through ServiceController,
 * starting or stopping it and waiting up to a timeout for the target status. Failures come back as
 * false plus a message in a ref string, not as exceptions. The listing and lookup methods query
 * WMI Win32_Service directly and do not use the controller.
 */
using System;
using System.ServiceProcess;

/**
  Classe Usada para controle dos serviços Windows

 * Esta classe é usada para controlar os serviços, podendo
 * Iniciar ou pará-los.
*/
namespace GalleTra
{
    using System.Collections.Generic;
    using System.Management;
    using System.Windows.Forms;

    public sealed class Services : IDisposable
    {
        private System.ServiceProcess.ServiceController controller = null;
        private string sService = null;
        /// <summary>
        /// In milliseconds, so 10000 gives each WaitForStatus 10 seconds.
        /// </summary>
        private int iTimeOut = 10000;

        public string Service
        {
            set { sService = value; }
        }
        public int TimeOut
        {
            set { iTimeOut = value; }
        }

        public string servicecontrollerstatus
        {
            get { return controller.Status.ToString(); }
        }
        public Services(string _sService)
        {
            controller = new ServiceController();
            controller.MachineName = ".";
            controller.ServiceName = _sService;
        }

        public void Dispose()
        {
            try
            { controller.Dispose(); }
            catch { }
        }

        ~Services()
        {
            Dispose();
        }

        /// <summary>
        /// Acts only when the service is Stopped; any other state, including Running or pending,
        /// returns true at once. A WaitForStatus timeout throws, and its message lands in
        /// sMensagem.
        /// </summary>
        public bool Start(ref string sMensagem)
        {
            try
            {
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(iTimeOut);
                    controller.Start();
                    controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, timeout);
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        sMensagem = "Não foi possível iniciar o serviço";
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                sMensagem = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Calls Stop whatever the current state; if the controller throws, for example because the
        /// service is already stopped, the result is false with the exception message.
        /// </summary>
        public bool Stop(ref string sMensagem)
        {
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(iTimeOut);
                controller.Stop();
                controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, timeout);
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    sMensagem = "Não foi possível parar o serviço";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                sMensagem = ex.Message;
            }
            return false;
        }

        public bool Em_Execucao()
        {
            return controller.Status == ServiceControllerStatus.Running;
        }


        /// <summary>
        /// Appends to the caller's list without clearing it and skips services whose StartMode is
        /// Disabled, compared case-insensitively. With both flags true, a service with Caption
        /// "Print Spooler" and Name "Spooler" is added as "Print Spooler###Spooler".
        /// </summary>
        public void Lista_Servicos(List<string> oLista_Servicos, bool bClassificar_Descricao, bool bCaption)
        {
            ManagementClass mc = new ManagementClass("Win32_Service");

            foreach (ManagementObject mo in mc.GetInstances())
            {
                if (mo.GetPropertyValue("StartMode").ToString().ToUpper() != "DISABLED")
                {
                    oLista_Servicos.Add((bCaption ? mo.GetPropertyValue("Caption").ToString() : mo.GetPropertyValue("Name").ToString())
                        + (bClassificar_Descricao ? "###" + mo.GetPropertyValue("Name").ToString() : ""));
                }
            }
            oLista_Servicos.Sort();
        }

        /// <summary>
        /// Name match is case-insensitive; the first match's PathName is returned, or empty if no
        /// service matches.
        /// </summary>
        public string Path_Servico(string sServico)
        {
            ManagementClass mc = new ManagementClass("Win32_Service");

            foreach (ManagementObject mo in mc.GetInstances())
            {
                if (mo.GetPropertyValue("Name").ToString().ToUpper() == sServico.ToUpper())
                {
                    return mo.GetPropertyValue("PathName").ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns ProcessId as text for the first case-insensitive name match; WMI reports 0 for a
        /// service that is not running.
        /// </summary>
        public string Id_Servico(string sServico)
        {
            ManagementClass mc = new ManagementClass("Win32_Service");

            foreach (ManagementObject mo in mc.GetInstances())
            {
                if (mo.GetPropertyValue("Name").ToString().ToUpper() == sServico.ToUpper())
                {
                    return mo.GetPropertyValue("ProcessId").ToString();
                }
            }
            return string.Empty;
        }


    }

}
