// FormKey and RenterelForm are used from namespaces that don't import them (FormManager,
// dlgOutputSelection, frmFactuur).
global using Renterel.Forms;
global using Renterel.Controls;
