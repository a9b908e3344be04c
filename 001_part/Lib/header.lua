-- Tower API. A tower script runs between this part and the one after the at sign below.
-- Ids are 0-based, as TowerBuilder indexes them.
local types, renderers, bricks = {}, {}, {}

-- Adds a brick type of the given size; returns its id.
function add_type(x, y, z)
  types[#types + 1] = { dim = { x = x, y = y, z = z } }
  return #types - 1
end

-- Adds a renderer of an HTML colour ("#RRGGBB" or a name such as "red"); returns its id.
function add_renderer(color)
  renderers[#renderers + 1] = { color = color }
  return #renderers - 1
end

-- Adds a brick of a type and renderer at x, y, z, turned by rx, ry, rz degrees.
function add_brick(t_id, r_id, x, y, z, rx, ry, rz)
  bricks[#bricks + 1] = {
    t_id = t_id, r_id = r_id,
    pos = { x = x, y = y, z = z },
    rot = { x = rx or 0, y = ry or 0, z = rz or 0 },
  }
end
@
return { types, renderers, bricks }
