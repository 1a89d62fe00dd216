// Stand-in for the framework's property-change helper: raises another object's PropertyChanged.
using System.ComponentModel;
using System.Reflection;

namespace Solribex.Framework;

public class PropertyChangedDispatcher(object sender)
{
    /// <summary>Invokes the sender's PropertyChanged backing delegate, if it has one.</summary>
    public void Notify(string propertyName)
    {
        for (var type = sender.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .FirstOrDefault(f => typeof(PropertyChangedEventHandler).IsAssignableFrom(f.FieldType));
            if (field != null)
            {
                (field.GetValue(sender) as PropertyChangedEventHandler)?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
                return;
            }
        }
    }
}
