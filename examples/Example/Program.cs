using System;
using System.Linq;
using KNmFanumBD;

namespace Example
{
    /// <summary>
    /// Does the Delphi client's part: connects, logs in, asks for the server's date and sends the
    /// further arguments to Generic.
    /// Arguments: host port user password [items...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmFanum fanum = new KNmFanum();
            IKNmFanum server = fanum;
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            object genericOut;
            int count = server.Generic(args.Skip(4).ToArray<object>(), out genericOut);
            Console.WriteLine("Generic (" + count + "): " + string.Join(", ", (object[])genericOut));
            fanum.Dispose();
            return 0;
        }
    }
}
