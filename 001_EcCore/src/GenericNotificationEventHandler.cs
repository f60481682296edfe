/*
 * Signature for handlers that receive a sender and GenericNotificationEventArgs.
 */
namespace EcCore
{
  public delegate void GenericNotificationEventHandler(object sender, GenericNotificationEventArgs e);
}
