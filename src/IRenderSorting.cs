/*
 * Declares getters and setters for a sorting layer name and an integer sorting order.
 */
namespace Architecture
{
    public interface IRenderSorting
    {
        void SetSortingLayer(string layerName);
        string GetSortingLayer();
        void SetSortingOrder(int order);
        int GetSortingOrder();
    }
}
