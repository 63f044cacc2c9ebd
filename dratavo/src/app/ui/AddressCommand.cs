/*
 * Static entry points that the address controller's context-menu handlers call to add, edit or
 * remove an address by name and email.
 */
using System.Windows.Forms;
using dratavo.arch.lang;


namespace dratavo.app.ui {
  public class AddressCommand {
    public AddressCommand() {
    }

    // Address
    public static void addAddress() {
    } 

    public static void editAddress(string aName, string anEmail) {
    } 

    public static void removeAddress(string anEmail) {
    }

  }
}
