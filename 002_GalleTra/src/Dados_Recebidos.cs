using System;

namespace GalleTra
{
    /// <summary>
    /// Keeps a static count of live instances: incremented in the constructor, decremented in
    /// the first Dispose.
    /// </summary>
    public class Dados_Recebidos
    {
        protected static int iNumberOfInstances = 0;

        public static int NumberOfInstances
        {
            get { return iNumberOfInstances; }
        }
        protected string sNome = String.Empty;
        protected string sLinha_Enviada = String.Empty;
        protected DateTime dtUltimaRecepcao = DateTime.Now;
        private bool bAtivo = true;

        public string Nome
        {
            get { return sNome; }
            set { sNome = value; }
        }
        public string Linha_Enviada
        {
            get { return sLinha_Enviada; }
            set { sLinha_Enviada = value; }
        }
        public DateTime UltimaRecepcao
        {
            get { return dtUltimaRecepcao; }
            set { dtUltimaRecepcao = value; }
        }
        
        public Dados_Recebidos(string _sNome)
        {
            sNome = _sNome;
            System.Threading.Interlocked.Increment(ref iNumberOfInstances);
        }

        /// <summary>
        /// Only the first call decrements the counter; the finalizer runs only if Dispose was never
        /// called.
        /// </summary>
        public void Dispose()
        {
            if (bAtivo)
            {
                System.Threading.Interlocked.Decrement(ref iNumberOfInstances);
                GC.SuppressFinalize(this);
            }
            bAtivo = false;
        }

        ~Dados_Recebidos()
        {
            Dispose();
        }
    }
}
