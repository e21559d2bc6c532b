/*
 * Keeps a GPU index buffer in step with an index list held by reference. Callers change the list
 * and then call UpdateBuffer, which uploads the whole list and first reallocates the buffer if the
 * list has outgrown it. A device reset recreates and refills the buffer from the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GFramework.Vertices
{
    public class ListConnectedIndexBuffer<T> where T : struct
    {
        /// <summary>
        /// Held by reference, so later changes to the caller's list are what UpdateBuffer uploads.
        /// </summary>
        IList<T> _source;
        DynamicIndexBuffer _buffer;
        GraphicsDevice _device;

        public ListConnectedIndexBuffer(IList<T> indexList, GraphicsDevice device)
        {
            _source = indexList;
            _device = device;
            
            _buffer = new DynamicIndexBuffer(device, typeof(T), _source.Count,
                BufferUsage.WriteOnly);
            
            // The buffer starts sized to exactly the list's current count.
            _buffer.SetData(_source.ToArray(), 0, _source.Count, SetDataOptions.Discard);
            // Device reset rebuilds the buffer from the current list contents.
            _device.DeviceReset += new EventHandler<EventArgs>(Buffer_ContentLost);

            
           
        }

        void Buffer_ContentLost(object sender, EventArgs e)
        {
            ResetBuffer();
            _buffer.SetData(_source.ToArray(), 0, _source.Count, SetDataOptions.Discard);
        }

        void ResetBuffer()
        {
            // Disposes the old buffer, so a reference obtained earlier from Buffer is no longer
            // usable.
            _buffer.Dispose();
            
            _buffer = new DynamicIndexBuffer(_device, typeof(T), _source.Count,
                BufferUsage.WriteOnly);
           
        }

        public void UpdateBuffer()
        {
            // Grows only: a list going from 6 to 12 indices gets a new 12-index buffer, while
            // shrinking back to 9 keeps that buffer and uploads 9.
            if(_buffer.IndexCount < _source.Count)
                ResetBuffer();
            
            _buffer.SetData(_source.ToArray(), 0, _source.Count, SetDataOptions.Discard);
        }

        /// <summary>
        /// May return a different instance after UpdateBuffer or a device reset, so it should be
        /// read each time it is bound.
        /// </summary>
        public DynamicIndexBuffer Buffer
        {
            get { return _buffer; }
        }


    }

  
}
