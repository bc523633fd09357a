/*
 * Runs one session against the application server from the command line. It points KNmAntce at the
 * host and port, logs in, picks the company, runs one statement, and prints each result item, the
 * error text and the server date. The finally block disposes the instance even when the login is
 * refused or a call throws.
 */
using System;
using KNmAntceBD;

namespace Example
{
    /// <summary>
    /// Does the desktop program's part: Example.exe HOST PORT USER PASSWORD COMPANY STATEMENT
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmAntce backEnd = new KNmAntce();
            backEnd.Set_Appserver(args[0], args[1]);
            try
            {
                object dataOut;
                string error;
                int code = backEnd.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + code + " " + error);
                // Only code 1 counts as a refused login here, and it also becomes the process exit
                // code.
                if (code == 1)
                    return 1;
                backEnd.AsignaEmpresa(new object[] { args[4] });
                code = backEnd.EjecutarSQL(new object[] { args[5] }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + code);
                foreach (object item in (object[])dataOut)
                    Console.WriteLine(item);
                Console.WriteLine(error);
                Console.WriteLine("BuscarFechaServidor: " + backEnd.BuscarFechaServidor());
                return 0;
            }
            finally
            {
                backEnd.Dispose();
            }
        }
    }
}
