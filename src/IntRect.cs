/*
 * Integer rectangle with a serializable origin and size, treated as half-open: it covers x through
 * x+width-1 and y through y+height-1, so Max is the exclusive corner. Encapsulate returns a grown
 * copy and leaves the original unchanged.
 */
using UnityEngine;

[System.Serializable]
public struct IntRect {
    [SerializeField]
    public int x;
    [SerializeField]
    public int y;
    [SerializeField]
    public int width;
    [SerializeField]
    public int height;

	public IntRect (int x, int y, int width, int height) {
		this.x = x;
		this.y = y;
        this.width = width;
        this.height = height;
	}

    public IntVector2 Min
    {
        get
        {
            return new IntVector2(x, y);
        }
    }

    public IntVector2 Max
    {
        get
        {
            return new IntVector2(x + width, y + height);
        }
    }

    public bool Contains(IntVector2 coordinates)
    {
        // With a width or height of zero or less, no point matches.
        return coordinates.x >= x && coordinates.x < (x + width) && coordinates.y >= y && coordinates.y < (y + height);
    }

    public IntRect Encapsulate(IntVector2 coordinates)
    {
        IntRect returnRect = new IntRect(x, y, width, height);
        var additionalWidth = 0;
        var additionalHeight = 0;
        // Example: rect (0,0,3,2) and point (5,-1). x is past the right edge, so width grows by
        // 5-3+1=3 to 6. y is below the bottom, so y becomes -1 and height grows by 1 to 3,
        // covering x 0..5 and y -1..1.
        if(coordinates.x < x)
        {
            additionalWidth = (x - coordinates.x);
            returnRect.x = coordinates.x;
        }
        else if(coordinates.x >= x + width)
        {
            additionalWidth = (coordinates.x - (x + width) + 1);
        }

        if(coordinates.y < y)
        {
            additionalHeight = (y - coordinates.y);
            returnRect.y = coordinates.y;
        }
        else if(coordinates.y >= y + height)
        {
            additionalHeight = (coordinates.y - (y + height) + 1);
        }

        returnRect.width += additionalWidth;
        returnRect.height += additionalHeight;
        return returnRect;
    }

    public override string ToString()
    {
        return string.Format("IntRect: [x:{0}, y:{1}, w:{2}, h:{3}]", x, y, width, height);
    }
}
