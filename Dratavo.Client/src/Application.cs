using System;

namespace Dratavo.Client {
   class Application {
      /// <summary>
      /// Main entry point for the Dratavo Client.
      /// </summary>
      [STAThread]
      static void Main(string[] args) {
         // Arguments pass through unchanged; Windows Forms needs the STAThread attribute above.
         dratavo.client.DratavoApp.Main(args);
      }
   
   }

}
