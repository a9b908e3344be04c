-- Four staggered walls around the origin, like the stack that key R spawns.
width = 6 :: int_slider("Width", 1, 12)
height = 10 :: int_slider("Height", 1, 50)
length = 2 :: float_slider("Length", 0.5, 4, 0.5)
two_colours = true :: toggle("Two colours")

local brick = add_type(length, 1, 1)
local red = add_renderer("#B03A2E")
local grey = red
if two_colours then grey = add_renderer("grey") end

local extent = length * width * 0.5
local odd = length * 0.5
local offset = (length * width - odd) * 0.5
-- Each wall: its centre, the direction along it and its turn about y.
local walls = {
  { x = 0, z = extent, dx = -1, dz = 0, yaw = 0 },
  { x = extent, z = 0, dx = 0, dz = 1, yaw = 90 },
  { x = 0, z = -extent, dx = 1, dz = 0, yaw = 180 },
  { x = -extent, z = 0, dx = 0, dz = -1, yaw = 270 },
}

for _, w in ipairs(walls) do
  for h = 0, height - 1 do
    local shift = (h % 2 == 1) and odd or 0
    for i = 0, width - 1 do
      local along = -offset + i * length + shift
      local r = ((h + i) % 2 == 0) and red or grey
      add_brick(brick, r, w.x + w.dx * along, 0.5 + h, w.z + w.dz * along, 0, w.yaw, 0)
    end
  end
end
