/*
 * Keeps up to a fixed number of items in a ring, read by logical index where 0 is the first item.
 * Items can be pushed at either end, and once the ring is full a push at one end overwrites the
 * item at the other end. Resize and the private grow and shrink helpers copy items in logical
 * order into a new array that starts at physical slot 0. Every mutation notifies the dispatcher
 * unless IsPropertyChangedNotificationDisabled is set.
 */
using System.Collections;
using System.Collections.ObjectModel;
using Solribex.Framework;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Utils;

public class CircularBuffer<T> : IEnumerable<T>
{
    protected T[] array;
    /// <summary>
    /// Physical slot of logical item 0; items run forward from here and wrap past the array end.
    /// </summary>
    private int firstElementPosition = 0;
    private PropertyChangedDispatcher propertyChangedDispatcher;

    public CircularBuffer(int size)
    {
        this.array = new T[size];
        this.Size = size;
        this.propertyChangedDispatcher = new PropertyChangedDispatcher(this);
    }

    public int Length { get; private set; }
    public int Size { get; private set; }
    public bool IsPropertyChangedNotificationDisabled { get; set; }

    public T this[int index]
    {
        get
        {
            // mid counts the slots from the start to the array end. Example: array length 5 and
            // start 3 give mid 2, so index 0 reads slot 3, index 1 reads slot 4 and index 2 wraps
            // to slot 0.
            var mid = this.array.Length - this.firstElementPosition;
            if (index < mid)
            {
                return this.array[index + this.firstElementPosition];
            }
            else
            {
                return this.array[index - mid];
            }
        }
        set
        {
            // Only indices below Length can be written; any other index raises ArgumentException.
            if (index < this.Length)
            {
                var mid = this.array.Length - this.firstElementPosition;
                this.array[index < mid ? index + this.firstElementPosition : index - mid] = value;

                if (this.IsPropertyChangedNotificationDisabled == false)
                {
                    this.propertyChangedDispatcher.Notify("CircularBuffer");
                }
            }
            else
            {
                throw new ArgumentException("Index out of bounds");
            }
        }
    }

    public void AddToFirstPosition(T element)
    {
        if (array.Length == 0)
            return;

        // The start steps back one slot and wraps to the last slot. When the ring is full, that
        // slot held the last logical item, so it is overwritten: with length 4 and start 0, the
        // new item goes to slot 3.
        this.firstElementPosition -= 1;

        if (this.firstElementPosition < 0)
        {
            this.firstElementPosition = this.array.Length - 1;
        }

        this.array[this.firstElementPosition] = element;

        if (this.Length < this.array.Length)
        {
            this.Length += 1;
        }

        if (this.IsPropertyChangedNotificationDisabled == false)
        {
            this.propertyChangedDispatcher.Notify("CircularBuffer");
        }
    }

    public void AddToLastPosition(T element)
    {
        if (array.Length == 0)
            return;

        // When not full, the item goes just past the last one: start 3, Length 2 and array length
        // 4 give slot 1. When full, the oldest item's slot takes the new item and the start moves
        // forward, so the new item becomes the last one.
        if (this.Length < this.array.Length)
        {
            var position = (firstElementPosition + this.Length) % this.array.Length;
            this.array[position] = element;
            this.Length++;
        }
        else
        {
            this.array[this.firstElementPosition] = element;
            this.firstElementPosition += 1;
            if (this.firstElementPosition >= array.Length)
            {
                this.firstElementPosition = 0;
            }
        }

        if (this.IsPropertyChangedNotificationDisabled == false)
        {
            this.propertyChangedDispatcher.Notify("CircularBuffer");
        }
    }

    public void Resize(int size)
    {
        // A size of zero or less empties the buffer and sets Size to 0. Later adds are then
        // ignored because the array length is 0.
        if (size <= 0)
        {
            this.array = Array.Empty<T>();
            this.firstElementPosition = 0;
            this.Length = 0;
            this.Size = 0;
        }
        else
        {
            // Size is recorded first. A size equal to the current capacity leaves the array and
            // items untouched.
            this.Size = size;

            if (size < this.array.Length)
            {
                DecreaseSize(size);
            }
            else if (size > this.array.Length)
            {
                IncreaseSize(size);
            }
        }

        if (this.IsPropertyChangedNotificationDisabled == false)
        {
            this.propertyChangedDispatcher.Notify("CircularBuffer");
        }
    }

    public void Clear()
    {
        // Capacity is kept, the slots are reset to default and the start returns to 0.
        Array.Clear(this.array, 0, this.array.Length);
        this.firstElementPosition = 0;
        this.Length = 0;

        if (this.IsPropertyChangedNotificationDisabled == false)
        {
            this.propertyChangedDispatcher.Notify("CircularBuffer");
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < this.Length; i++)
        {
            yield return this[i];
        }
    }

    public Collection<T> ToList()
    {
        return new Collection<T>(this.ToArray());
    }

    public T[] ToArray()
    {
        if (array != null)
        {
            T[] copy = new T[this.Length];
            for (int i = 0; i < this.Length; i++)
            {
                copy[i] = this[i];
            }
            return copy;
        }

        return new T[this.Length];
    }

    public T GetLast()
    {
        // An empty buffer returns default(T) instead of throwing.
        if (array != null && this.Length > 0)
        {
            return this[this.Length - 1];
        }
        else
        {
            return default(T);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    private void IncreaseSize(int size)
    {
        var array = new T[size];

        for (int i = 0; i < this.Length; i++)
        {
            array[i] = this[i];
        }
        this.array = array;
        this.firstElementPosition = 0;

        if (this.IsPropertyChangedNotificationDisabled == false)
        {
            this.propertyChangedDispatcher.Notify("CircularBuffer");
        }
    }

    private void DecreaseSize(int size)
    {
        T[] array = new T[size];
        // Length is cut before copying, so only the first size logical items survive and the tail
        // is dropped. Reads still go through the old array and start until the swap below.
        this.Length = Math.Min(size, Length);

        for (int i = 0; i < this.Length; i++)
        {
            array[i] = this[i];
        }

        this.array = array;
        this.firstElementPosition = 0;

        if (this.IsPropertyChangedNotificationDisabled == false)
        {
            this.propertyChangedDispatcher.Notify("CircularBuffer");
        }
    }
}
