/*
 * Holds a flat list of child elements of one type and keeps that list paired with this element's
 * visual children, so list position equals visual child index; derived classes resize the set
 * through SyncChildCount and set up new children in OnChildAdded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelteZa.Common;

namespace WelteZa.Processing.Clusters.WPF {
    public abstract class ExPanelBase< T > : UIElement where T : UIElement, new() {
        /// <summary>
        /// Order matters: VisualChildrenCount, GetVisualChild and the indexer all read this list
        /// directly.
        /// </summary>
        readonly List< T > items = new( );

        internal IEnumerable< T > Items => items;
        protected override int VisualChildrenCount => items.Count;
        protected T this[ int index ] => items[ index ];

        internal void InvalidateAll( ) {
            InvalidateMeasure( );
            InvalidateVisual( );

            Items.ForEach( x => {
                x.InvalidateMeasure( );
                x.InvalidateVisual( );
            } );
        }

        protected override Visual GetVisualChild( int index ) => items[ index ];

        /// <summary>
        /// Returns false with no changes when the count already matches; otherwise it grows or
        /// trims from the end and returns true, e.g. 5 children with count 3 removes the last two.
        /// </summary>
        protected bool SyncChildCount( int count ) {
            if( items.Count == count )
                return false;

            InvalidateMeasure( );
            InvalidateVisual( );

            while( items.Count < count ) {
                var child = new T( );
                AddChild( child );
                OnChildAdded( child );
            }

            while( items.Count > count )
                RemoveLastChild( );

            return true;
        }

        protected virtual void OnChildAdded( T child ) { }

        /// <summary>
        /// Every add or remove updates both the list and the visual registration together.
        /// </summary>
        protected void AddChild( T child ) {
            items.Add( child );
            AddVisualChild( child );
        }

        protected void RemoveChild( T child ) {
            items.Remove( child );

            RemoveVisualChild( child );
        }

        protected void RemoveLastChild( ) {
            var index = items.Count - 1;

            // An empty list makes this a no-op.
            if( index >= 0 ) {
                var last = items [ index ];
                items.RemoveAt( index );
                RemoveVisualChild( last );
            }
        }

        protected void ClearChildren( ) {
            while( items.Count > 0 )
                RemoveLastChild( );
        }
    }
}
