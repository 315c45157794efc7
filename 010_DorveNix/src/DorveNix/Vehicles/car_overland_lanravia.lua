-- Car overland: the car's roads plus tracks; one-way streets and roundabouts are kept.
name = "car_overland"

profile_whitelist = { "highway", "oneway", "junction", "access", "motor_vehicle" }
meta_whitelist = { "name" }

speeds = {
  motorway = 120, motorway_link = 80, trunk = 90, trunk_link = 60,
  primary = 80, primary_link = 60, secondary = 70, secondary_link = 50,
  tertiary = 60, tertiary_link = 40, unclassified = 50, residential = 30,
  living_street = 10, service = 20, road = 30, track = 20
}

function factor_and_speed(attributes, result)
  result.speed = 0
  result.direction = 0
  local speed = speeds[attributes.highway]
  if speed == nil then return end
  local access = attributes.motor_vehicle or attributes.access
  if access == "no" or access == "private" then return end
  result.speed = speed
  if attributes.oneway == "yes" or attributes.oneway == "true" or attributes.oneway == "1" or attributes.junction == "roundabout" then
    result.direction = 1
  elseif attributes.oneway == "-1" then
    result.direction = 2
  end
end
