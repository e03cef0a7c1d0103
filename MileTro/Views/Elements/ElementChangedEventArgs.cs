/*
 * Defines a generic class whose only member is a parameterless constructor.
 */
namespace MileTro.Views.Elements
{
    public class ElementChangedEventArgs<T> 
       
    {
        public ElementChangedEventArgs() { }
    }
}
