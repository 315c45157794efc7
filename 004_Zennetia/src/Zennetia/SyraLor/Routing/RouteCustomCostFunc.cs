namespace Zennetia.SyraLor.Routing
{
  /// <summary>
  /// Function to calculate a custom cost for a given link.
  /// </summary>
  /// <param name="linkInfo">Information about the link to calculate.</param>
  /// <param name="linkCost">The calculated cost to return.</param>
  public delegate void RouteCustomCostFunc(CustomRoutingInfo linkInfo, ref LinkCost linkCost);
}
